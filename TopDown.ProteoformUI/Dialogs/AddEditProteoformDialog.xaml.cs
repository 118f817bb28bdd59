/*
 * Code-behind for a proteoform dialog window: the OK button closes it with a true result only when
 * its view model reports no errors.
 */
using System.Windows;
using TopDown.ProteoformUI.ViewModels;

namespace TopDown.ProteoformUI.Dialogs
{
    /// <summary>
    /// Interaction logic for AddEditProteoformDialog.xaml
    /// </summary>
    public partial class AddEditProteoformDialog : Window
    {
        public AddEditProteoformDialog()
        {
            InitializeComponent();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as AddEditProteoformViewModel;
            if (dataContext != null && !dataContext.HasErrors)
            {
                // On a window shown with ShowDialog, setting DialogResult closes it and hands true
                // back to the caller.
                DialogResult = true;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}

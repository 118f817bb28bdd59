using System.Windows;

namespace ProSightLite.Dialogs
{
    /// <summary>
    /// Interaction logic for ExperimentalDataDialog.xaml
    /// </summary>
    public partial class ExperimentalDataDialog : Window
    {
        public ExperimentalDataDialog()
        {
            InitializeComponent();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            // Closes only when the view model reports no errors; any other DataContext also keeps
            // the dialog open.
            if (DataContext is ExperimentalDataViewModel viewModel && !viewModel.HasErrors)
            {
                DialogResult = true;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}

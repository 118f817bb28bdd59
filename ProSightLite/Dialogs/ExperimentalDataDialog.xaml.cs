using System.Windows;
using System.Windows.Controls;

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
            // Enter clicks OK without moving focus, so the boxes that update on focus loss are
            // pushed first. Closes only when the view model reports no errors and the tolerance
            // text was readable; any other DataContext also keeps the dialog open.
            txtPrecursorMass.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            txtFragmentTolerance.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            if (DataContext is ExperimentalDataViewModel viewModel && !viewModel.HasErrors
                && !Validation.GetHasError(txtFragmentTolerance))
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

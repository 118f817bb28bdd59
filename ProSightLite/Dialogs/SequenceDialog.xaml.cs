using System.Windows;

namespace ProSightLite.Dialogs;

/// <summary>
/// Interaction logic for SequenceDialog.xaml
/// </summary>
public partial class SequenceDialog : Window
{
    public SequenceDialog()
    {
        InitializeComponent();
    }

    private void BtnOkClick(object sender, RoutedEventArgs e)
    {
        // Closes only when the view model reports no errors; setting DialogResult closes the
        // modal dialog and ShowDialog then returns true.
        if (DataContext is SequenceViewModel viewModel && !viewModel.HasErrors)
        {
            DialogResult = true;
        }
        else
        {
            e.Handled = true;
        }
    }
}

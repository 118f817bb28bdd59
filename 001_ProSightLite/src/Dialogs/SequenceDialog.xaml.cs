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
        // Setting this closes the modal dialog; ShowDialog then returns true.
        DialogResult = true;
    }
}

/*
 * A window whose hyperlinks open their absolute URI through WindowsUtility.LaunchWebBrowser.
 */
using System;
using System.Windows;
using TopDown.Windows;


namespace ProSightLite.Dialogs
{
    /// <summary>
    /// Interaction logic for PublishDialog.xaml
    /// </summary>
    public partial class PublishDialog : Window
    {
        public PublishDialog()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            WindowsUtility.LaunchWebBrowser(e.Uri.AbsoluteUri);
            // Marks the navigation request handled so no handler further up the tree acts on the
            // same link.
            e.Handled = true;
        }
    }
}

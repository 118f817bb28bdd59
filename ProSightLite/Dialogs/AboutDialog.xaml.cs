/*
 * Code-behind for an about dialog: the constructor attaches a key handler so Escape closes the
 * window, and hyperlink navigation requests are sent to an external web browser.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using TopDown.Windows;

namespace ProSightLite.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog 
    {
        public AboutDialog()
        {
            InitializeComponent();
            PreviewKeyDown += AboutDialog_PreviewKeyDown;
        }

        private void AboutDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            WindowsUtility.LaunchWebBrowser(e.Uri.AbsoluteUri);
            // Marking the event handled stops the window from also navigating to the address
            // itself.
            e.Handled = true;
        }
    }
}

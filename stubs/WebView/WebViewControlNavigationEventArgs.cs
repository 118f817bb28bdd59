// Stand-in for Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT: the navigation event arguments raised by
// the stand-in WebView control.
using System;

namespace Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT
{
    /// <summary>
    /// Raised before the web view goes to an address, including each redirect. Set
    /// <see cref="Cancel"/> to stop the navigation there.
    /// </summary>
    public sealed class WebViewControlNavigationStartingEventArgs : EventArgs
    {
        public WebViewControlNavigationStartingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// The address about to be loaded.
        /// </summary>
        public Uri Uri { get; }

        /// <summary>
        /// When set to true by a handler, the address is not loaded and the navigation ends without
        /// NavigationCompleted.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Raised when the web view has finished (or failed) loading the final address of a navigation.
    /// </summary>
    public sealed class WebViewControlNavigationCompletedEventArgs : EventArgs
    {
        public WebViewControlNavigationCompletedEventArgs(Uri uri, bool isSuccess)
        {
            Uri = uri;
            IsSuccess = isSuccess;
        }

        /// <summary>
        /// The address that was loaded last.
        /// </summary>
        public Uri Uri { get; }

        /// <summary>
        /// True when the page was fetched with a success status code.
        /// </summary>
        public bool IsSuccess { get; }
    }
}

using System.Diagnostics;

namespace TopDown.Windows
{
    /// <summary>
    /// Helpers that hand work over to the Windows shell.
    /// </summary>
    public static class WindowsUtility
    {
        /// <summary>
        /// Opens the address in the user's default browser through the shell.
        /// </summary>
        public static void LaunchWebBrowser(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}

// Stand-in for Microsoft.Toolkit.Wpf.UI.Controls.WebView: fetches pages with HttpClient, follows
// redirects itself (raising NavigationStarting for each address) and shows the page text plainly.
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
    /// <summary>
    /// A plain stand-in for the browser control. Setting <see cref="Source"/> (or calling
    /// <see cref="Navigate(Uri)"/>) loads the address and shows the text of the page.
    /// </summary>
    public class WebView : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="Source"/> property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register
            (
                nameof(Source),
                typeof(Uri),
                typeof(WebView),
                new PropertyMetadata(null, OnSourceChanged)
            );

        private const int MaximumRedirects = 20;

        private static readonly HttpClient _client = new HttpClient
            (
                new HttpClientHandler
                {
                    AllowAutoRedirect = false,
                    UseCookies = true,
                    CookieContainer = new CookieContainer()
                }
            );

        private readonly TextBox _text;
        private CancellationTokenSource _navigation;
        private bool _isSettingSource;

        public WebView()
        {
            _text = new TextBox
            {
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                BorderThickness = new Thickness(0),
                Background = Brushes.White,
                Padding = new Thickness(8)
            };
            Content = _text;
        }

        /// <summary>
        /// Raised before each address is loaded, including every redirect.
        /// </summary>
        public event EventHandler<WebViewControlNavigationStartingEventArgs> NavigationStarting;

        /// <summary>
        /// Raised once a navigation has loaded its final address, or failed.
        /// </summary>
        public event EventHandler<WebViewControlNavigationCompletedEventArgs> NavigationCompleted;

        /// <summary>
        /// The address shown. Setting it starts a navigation; after redirects it holds the final
        /// address.
        /// </summary>
        public Uri Source
        {
            get
            {
                return (Uri)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// Starts loading the address (once the control is loaded), ending any navigation still
        /// running.
        /// </summary>
        public void Navigate(Uri source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            _navigation?.Cancel();
            var navigation = new CancellationTokenSource();
            _navigation = navigation;

            // Until the control is loaded (for example while its dialog is not shown yet), the
            // navigation waits, so handlers can already close or answer their window.
            if (IsLoaded)
            {
                RunNavigation(source, navigation.Token);
            }
            else
            {
                RoutedEventHandler onLoaded = null;
                onLoaded = (sender, e) =>
                {
                    Loaded -= onLoaded;
                    if (!navigation.IsCancellationRequested)
                    {
                        RunNavigation(source, navigation.Token);
                    }
                };
                Loaded += onLoaded;
            }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (WebView)d;
            if (!view._isSettingSource && e.NewValue is Uri uri)
            {
                view.Navigate(uri);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Network failures end in NavigationCompleted with IsSuccess false;
        /// exceptions thrown by event handlers reach the dispatcher as unhandled exceptions.
        /// </summary>
        private async void RunNavigation(Uri address, CancellationToken cancellation)
        {
            var current = address;
            try
            {
                for (var redirects = 0; ; redirects++)
                {
                    if (!RaiseStarting(current) || cancellation.IsCancellationRequested)
                    {
                        return;
                    }

                    if (current.Scheme != Uri.UriSchemeHttp && current.Scheme != Uri.UriSchemeHttps)
                    {
                        Finish(current, false, "Cannot show " + current.AbsoluteUri + ": only http and https addresses are supported.", cancellation);
                        return;
                    }

                    using (var response = await _client.GetAsync(current, HttpCompletionOption.ResponseContentRead, cancellation))
                    {
                        var status = (int)response.StatusCode;
                        var location = response.Headers.Location;
                        if (status >= 300 && status < 400 && location != null)
                        {
                            if (redirects >= MaximumRedirects)
                            {
                                Finish(current, false, "Too many redirects.", cancellation);
                                return;
                            }

                            current = location.IsAbsoluteUri ? location : new Uri(current, location);
                            continue;
                        }

                        var body = await response.Content.ReadAsStringAsync(cancellation);
                        var mediaType = response.Content.Headers.ContentType?.MediaType ?? string.Empty;
                        var text = mediaType.Contains("html") ? HtmlToText(body) : body;
                        if (!response.IsSuccessStatusCode)
                        {
                            text = status + " " + response.ReasonPhrase + Environment.NewLine + Environment.NewLine + text;
                        }

                        Finish(current, response.IsSuccessStatusCode, text, cancellation);
                        return;
                    }
                }
            }
            catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
            {
                // A newer navigation replaced this one.
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                Finish(current, false, "Cannot load " + current.AbsoluteUri + ":" + Environment.NewLine + ex.Message, cancellation);
            }
        }

        /// <summary>
        /// Raises NavigationStarting; false if a handler cancelled.
        /// </summary>
        private bool RaiseStarting(Uri uri)
        {
            var args = new WebViewControlNavigationStartingEventArgs(uri);
            NavigationStarting?.Invoke(this, args);
            return !args.Cancel;
        }

        private void Finish(Uri uri, bool isSuccess, string text, CancellationToken cancellation)
        {
            if (cancellation.IsCancellationRequested)
            {
                return;
            }

            _text.Text = text;
            _text.ScrollToHome();

            _isSettingSource = true;
            try
            {
                SetCurrentValue(SourceProperty, uri);
            }
            finally
            {
                _isSettingSource = false;
            }

            NavigationCompleted?.Invoke(this, new WebViewControlNavigationCompletedEventArgs(uri, isSuccess));
        }

        /// <summary>
        /// Drops scripts, styles and tags, decodes entities and collapses blank runs.
        /// </summary>
        private static string HtmlToText(string html)
        {
            var text = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1\\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, "<(br|/p|/div|/h[1-6]|/li|/tr|/title)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, "[ \\t\\r\\f\\v]+", " ");
            text = Regex.Replace(text, " *\\n[ \\n]*", Environment.NewLine);
            return text.Trim();
        }
    }
}

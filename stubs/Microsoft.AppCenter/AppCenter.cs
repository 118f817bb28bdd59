// Stand-in for Microsoft.AppCenter: the AppCenter entry point (SetCountryCode, Start). Nothing leaves
// the machine; once started, events are written to System.Diagnostics.Trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Entry point of the stand-in SDK. Until <see cref="Start"/> is called, nothing is recorded.
    /// </summary>
    public static class AppCenter
    {
        private static readonly object _sync = new object();
        private static readonly HashSet<Type> _services = new HashSet<Type>();
        private static string _countryCode;
        private static bool _isStarted;

        /// <summary>
        /// Keeps a two-letter country code that is added to every recorded line.
        /// </summary>
        public static void SetCountryCode(string countryCode)
        {
            lock (_sync)
            {
                _countryCode = countryCode;
            }
        }

        /// <summary>
        /// Starts recording for the given service types (for example typeof(Analytics), typeof(Crashes)).
        /// The secret is kept out of the output.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (_sync)
            {
                _isStarted = true;
                _services.UnionWith(services);
            }

            Trace.WriteLine("[AppCenter] Started: " + string.Join(", ", services.Select(s => s.Name)));
        }

        /// <summary>
        /// Writes one line to Trace if the SDK is started and the service was passed to Start.
        /// </summary>
        internal static void Record(Type service, string text, IDictionary<string, string> properties)
        {
            string country;
            lock (_sync)
            {
                if (!_isStarted || !_services.Contains(service))
                {
                    return;
                }

                country = _countryCode;
            }

            var line = "[AppCenter:" + service.Name + "] " + text;
            if (!string.IsNullOrEmpty(country))
            {
                line += " (country " + country + ")";
            }

            if (properties != null && properties.Count > 0)
            {
                line += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            }

            Trace.WriteLine(line);
        }
    }
}

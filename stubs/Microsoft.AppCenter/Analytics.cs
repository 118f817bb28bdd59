// Stand-in for Microsoft.AppCenter.Analytics: events are written to System.Diagnostics.Trace once
// AppCenter.Start was called with this service.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Records named events with optional string properties.
    /// </summary>
    public static class Analytics
    {
        /// <summary>
        /// Records an event; ignored before AppCenter.Start.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Record(typeof(Analytics), "Event \"" + name + "\"", properties);
        }
    }
}

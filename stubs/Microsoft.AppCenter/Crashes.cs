// Stand-in for Microsoft.AppCenter.Crashes: handled errors are written to System.Diagnostics.Trace once
// AppCenter.Start was called with this service.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Records handled exceptions with optional string properties.
    /// </summary>
    public static class Crashes
    {
        /// <summary>
        /// Records an error; ignored before AppCenter.Start or when the exception is null.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (exception == null)
            {
                return;
            }

            AppCenter.Record(typeof(Crashes), "Error " + exception.GetType().FullName + ": " + exception.Message, properties);
        }
    }
}

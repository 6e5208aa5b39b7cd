// Stand-in for the analytics and crash-report service: plain, nothing leaves the process. Started
// services and tracked errors go to the debug output only.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Starts the given services (Analytics, Crashes); no secret is checked.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            foreach (var service in services)
            {
                Debug.WriteLine("AppCenter: " + service.Name + " started");
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// Reports a handled error; here it is only written to the debug output.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Debug.WriteLine("AppCenter: error tracked: " + exception);
        }
    }
}

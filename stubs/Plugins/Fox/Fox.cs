// Stand-in for the Fox (Cyz) install/session tracking plug-in: there is no tracking service, an install track completes at once.
using System;
using UnityEngine;

namespace Cyz
{
    public class FoxConfig
    {
        public int iOSAppId;
        public string iOSAppKey;
        public string iOSAppSalt;
        public int androidAppId;
        public string androidAppKey;
        public string androidAppSalt;
        public bool isDebug;
    }

    public class FoxTrackOption
    {
        public string redirectURL;
        public string buid;
        public event EventHandler onTrackComplete;

        internal void RaiseComplete()
        {
            var h = onTrackComplete;
            if (h != null) h(this, EventArgs.Empty);
        }
    }

    /// <summary>An in-app event to report (name and Fox event id).</summary>
    public class FoxEvent
    {
        public FoxEvent(string eventName, int ltvId) { this.eventName = eventName; this.ltvId = ltvId; }
        public readonly string eventName;
        public readonly int ltvId;
        public string buid;
    }

    public static class Fox
    {
        static FoxConfig config;
        static bool conversionCompleted;

        public static void activate(FoxConfig foxConfig)
        {
            config = foxConfig;
            if (config != null && config.isDebug) Debug.Log("[Fox stand-in] activated; no tracking service is present");
        }

        public static bool isConversionCompleted() { return conversionCompleted; }

        /// <summary>Nothing is sent; completion is reported at once through onTrackComplete.</summary>
        public static void trackInstall(FoxTrackOption option)
        {
            conversionCompleted = true;
            if (option != null) option.RaiseComplete();
        }

        public static void trackInstall() { trackInstall(null); }

        public static void trackSession() { }

        /// <summary>Nothing is sent: there is no tracking service.</summary>
        public static void trackEvent(FoxEvent e)
        {
            if (config != null && config.isDebug && e != null) Debug.Log("[Fox stand-in] event " + e.eventName);
        }
    }
}

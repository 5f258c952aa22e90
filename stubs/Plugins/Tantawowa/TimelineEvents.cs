// Stand-in for the Tantawowa Timeline Events plug-in: the clip's static end call; nothing plays.
using System;

namespace Tantawowa
{
    internal static class NamespacePlaceholder { }
}

namespace Tantawowa.TimelineEvents
{
    public class TimelineEventClip
    {
        /// <summary>Raised when the running timeline event clip is ended.</summary>
        public static event Action ClipEnded;

        /// <summary>Ends the timeline event clip that is running; with no timelines here only the event is raised.</summary>
        public static void DoClipEnd()
        {
            var h = ClipEnded;
            if (h != null) h();
        }
    }
}

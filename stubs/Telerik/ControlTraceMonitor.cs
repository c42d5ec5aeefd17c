// Stand-in for the usage tracking of the grid control library, a reporting service: it records
// the feature and its argument in memory and sends nothing.
namespace Telerik.WinControls.Analytics
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    public static class ControlTraceMonitor
    {
        private static readonly List<string> TrackedFeatures = new List<string>();

        public static void TrackAtomicFeature(Control control, string feature, object value)
        {
            lock (TrackedFeatures)
            {
                TrackedFeatures.Add(feature + ": " + value);
            }
        }
    }
}

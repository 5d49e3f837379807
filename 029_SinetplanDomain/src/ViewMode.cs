using System;

namespace Sinetplan.Domain
{
    /// <summary>
    /// Which values an analysis view shows: all traffic or the real-time traffic only.
    /// </summary>
    [Serializable]
    public enum ViewMode
    {
        All = 0,

        RealTime = 1
    }
}

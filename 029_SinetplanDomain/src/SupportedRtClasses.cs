using System;

namespace Sinetplan.Domain
{
    /// <summary>
    /// Real-time classes a device supports; a device may support several.
    /// </summary>
    [Flags]
    [Serializable]
    public enum SupportedRtClasses
    {
        None = 0,

        RT_CLASS_1 = 1,

        RT_CLASS_2 = 2,

        RT_CLASS_3 = 4
    }
}

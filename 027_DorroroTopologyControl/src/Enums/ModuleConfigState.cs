/*
 * Module configuration states, numbered 0–4 differently from DeviceConfigState.
 */
using System;

namespace Dorroro.TopologyControl.Enums
{
    [Serializable]
    public enum ModuleConfigState
    {
        Real,
        Projected,
        Configured,
        RealOnly,
        ProjectedOnly
    }
}

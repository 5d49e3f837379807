/*
 * Direction of a module's IO, both as a single choice and as combinable flags, where In | Out
 * equals 3.
 */
using System;


namespace ModulesInterop
{
    [Serializable]
    public enum IoTestModuleInOut
    {
        In,
        Out,
        PWR,
        InOut,
        None
    }


    [Serializable]
    [Flags]
    public enum IoTestModuleInOutFlag
    {
        None    = 0,
        In      = 1,
        Out     = 2
    }
}

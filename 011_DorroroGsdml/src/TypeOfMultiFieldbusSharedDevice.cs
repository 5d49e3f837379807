/*
 * Describes how far a shared device supports use across fieldbuses.
 */
using System;

namespace Dorroro.Gsdml
{
    [Serializable]
    public enum TypeOfMultiFieldbusSharedDevice
    {
        NoSupport = 0,
        SameFieldbusSupport = 1,
        CrossFieldbusSupport = 2,
    }
}

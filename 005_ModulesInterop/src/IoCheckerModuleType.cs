/*
 * Module types in three families, each with digital, analog, head and unknown members; only the
 * third family adds a terminator.
 */
using System;

namespace ModulesInterop
{
    [Serializable]
    public enum IoCheckerModuleType
    {
        GenericDigital,
        GenericAnalog,
        GenericHead,
        GenericUnknown,

        ET200SDigital,
        ET200SAnalog,
        ET200SHead,
        ET200SUnknown,
        ET200SPDigital,
        ET200SPAnalog,
        ET200SPHead,
        ET200SPUnknown,
        ET200SPTerminator
    }
}

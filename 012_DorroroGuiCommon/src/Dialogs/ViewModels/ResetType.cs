/*
 * Reset kinds: Itf values run 1 to 4 by position, and Dev values start at 8.
 */
using System;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    [Serializable]
    public enum ResetType
    {
        Undefined = 0,
        ItfApplicationData,
        ItfCommunicationParameter,
        ItfEngineeringParameter,
        ItfAllStoredData,
        DevAllStoredData = 8,
        DevResetAndRestore,
    }
}

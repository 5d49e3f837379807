/*
 * Serializable reset kinds; values run from 0 to 4, then 8 and 9, so 5 to 7 are unassigned.
 */
using System;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
  [Serializable]
  public enum ResetType
  {
    Undefined,
    ItfApplicationData,
    ItfCommunicationParameter,
    ItfEngineeringParameter,
    ItfAllStoredData,
    DevAllStoredData = 8,
    DevResetAndRestore = 9,
  }
}

/*
 * Flags for implicit-use targets; Default equals Itself, and WithMembers combines Members with
 * Itself.
 */
using System;

namespace Dorroro.Gui.Common.Annotations
{
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Default = 1,
    Itself = 1,
    Members = 2,
    WithMembers = Members | Itself, // 0x00000003
  }
}

/*
 * Mask kinds a control can use: any, integer or double.
 */
using System;

namespace Dorroro.Gui.Common.Controls
{
  public enum MaskType
  {
    Any = 0,
    Integer = 1,  // 0x00000001
    Double = 2,  // 0x00000002
  }
}

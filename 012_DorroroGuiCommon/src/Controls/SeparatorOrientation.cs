/*
 * Serializable choice of the side a separator is oriented to, left or right.
 */
using System;

namespace Dorroro.Gui.Common.Controls
{
  [Serializable]
  public enum SeparatorOrientation
  {
    Left,
    Right,
  }
}

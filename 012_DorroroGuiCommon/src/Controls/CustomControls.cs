/*
 * Input mask value kinds, and which side a separator sits on.
 */
using System;

namespace Dorroro.Gui.Common.Controls
{

    public enum MaskType
    {
        Any,
        Integer,
        Double,
    }

    [Serializable]
    public enum SeparatorOrientation
    {
        Left,
        Right,
    }
}

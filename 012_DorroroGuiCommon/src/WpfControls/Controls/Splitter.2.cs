using System;

namespace Dorroro.Gui.Common.WpfControls.Controls
{
    /// <summary>
    /// difines the state of the splitter:
    ///   - user defines: the size is set by the user
    ///   - minimized: the controls has no width and size
    ///   - maximized: the controls take the whole space of the window
    /// </summary>
    [Serializable]
    public enum SplitterState
    {
        /// <summary>
        /// user defones the size of the splitter controlwith the resizer
        /// </summary>
        UserDefined,

        /// <summary>
        /// the splitter is maximized
        /// </summary>
        Maximized,

        /// <summary>
        /// the splitter is minimized
        /// </summary>
        Minimized
    }

    /// <summary>
    /// difines the orientation of the splitter: left or right from the normal content
    /// </summary>
    [Serializable]
    public enum SplitterOrientation
    {
        /// <summary>
        /// left from the norma content
        /// </summary>
        LeftFromContent,

        /// <summary>
        /// right from the normal content
        /// </summary>
        RightFromContent
    }
}

namespace Dorroro.Common.Events
{
    using System;

    /// <summary>
    ///     EventArgs for AdapterStatusChange.
    ///     Intention of them are:
    ///     - Enable and disable dependent User Interface elements.
    ///     Possible actions depending on status:
    ///     initialized     dependent UI element, when false    -> disable
    ///     when true       -> enable
    /// </summary>
    public class AdapterStatusChangeEventArgs : EventArgs
    {
        #region Constructors and Destructors

        /// <summary>
        /// The constructor value is only the starting state; the public setter lets IsInitialized
        /// change after the args are created.
        /// </summary>
        public AdapterStatusChangeEventArgs(bool isInitialized)
        {
            this.IsInitialized = isInitialized;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Adapter is initialized and ready to perform its tasks (or not (any
        ///     more)).
        /// </summary>
        public bool IsInitialized { get; set; }

        #endregion
    }
}

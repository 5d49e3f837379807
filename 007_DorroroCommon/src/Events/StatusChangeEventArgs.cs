namespace Dorroro.Common.Events
{
    using System;
    using Dorroro.Domain;

    /// <summary>
    ///     EventArgs for StatusChange.
    ///     Intention of them to:
    ///     - Enable and disable dependent User Interface elements.
    ///     Possible actions (and combination of them) depending on status:
    ///     topologyReady   dependent UI element,   when false    -> disable
    ///     when true       -> enable
    ///     Pncp.State      dependent UI element,   when Offline    -> Edit/Refresh/TopoComp/TopoChange/Trigger/SaveAndPrint
    ///     -> disable
    ///     when Online     -> enable
    ///     isScanning      dependent UI element,   when true       -> Pncp communication process is running (wait for it to
    ///     finish)
    /// </summary>
    public class StatusChangeEventArgs : EventArgs
    {
        #region Constructors and Destructors

        /// <summary>
        /// The constructor takes all three values, so no instance starts with only some of them
        /// set. The public setters still let any of them change afterwards.
        /// </summary>
        public StatusChangeEventArgs(bool topologyReady, DorroroState state, bool isScanning)
        {
            this.IsTopologyReady = topologyReady;
            this.State = state;
            this.IsScanning = isScanning;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Topology is possibly complete and fits to real structure. Or not, for example after downloading only 1st layer or a broken chain.
        /// </summary>
        public bool IsTopologyReady { get; set; }

        /// <summary>
        /// State of pncp.
        /// </summary>
        public DorroroState State { get; set; }

        /// <summary>
        /// True if pncp communication process is running (e.g. downloading topology), othrerwise false.
        /// </summary>
        public bool IsScanning { get; set; }

        #endregion
    }
}

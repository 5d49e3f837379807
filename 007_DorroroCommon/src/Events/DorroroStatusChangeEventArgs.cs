/*
 * Carries a DorroroState to handlers of a status change; the constructor sets it and it stays
 * publicly settable.
 */
namespace Dorroro.Common.Events
{
    using System;
    using Dorroro.Domain;

    public class DorroroStatusChangeEventArgs : EventArgs
    {
        #region Constructors and Destructors

        public DorroroStatusChangeEventArgs(DorroroState state)
        {
            this.State = state;
        }
        #endregion

        #region Public Properties

        public DorroroState State { get; set; }

        #endregion
    }
}

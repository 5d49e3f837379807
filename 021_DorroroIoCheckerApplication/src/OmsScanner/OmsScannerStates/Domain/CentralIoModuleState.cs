/*
 * Base for the steps of the central-module scan, which are linked into a tree. Each state keeps a
 * list of next states. Subclasses do their work in Process and then call ProcessNextStates, which
 * runs the children depth first in the order they were registered. All states in one tree share a
 * single Utilities object, which holds the adapter, the factory and optional finish and fail
 * callbacks.
 */
using System.Collections.Generic;

namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain
{
    public abstract class CentralIoModuleState : ICentralIoModuleState
    {
        private ICentralIoModuleUtilities ioDataStateUtilities;

        public abstract void Process();

        protected CentralIoModuleState(ICentralIoModuleUtilities ioDataStateUtilities)
        {
            this.Utilities = ioDataStateUtilities;
            this.NextStates = new List<ICentralIoModuleState>();
        }

        public List<ICentralIoModuleState> NextStates
        {
            get;
            set;
        }

        public bool IsFinished
        {
            get;
            set;
        }

        public bool IsFailed
        {
            get;
            set;
        }

        public ICentralIoModuleUtilities Utilities
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the state it was given so that the caller can keep extending that branch.
        /// </summary>
        public ICentralIoModuleState RegisterNextState(ICentralIoModuleState nextState)
        {
            NextStates.Add(nextState);
            return nextState;
        }

        public void ProcessNextStates()
        {
            foreach (var nextState in NextStates)
                nextState.Process();
        }

        /// <summary>
        /// Sets the flag first, then runs the shared finish callback if one was set.
        /// </summary>
        public void OnIsFinished()
        {
            this.IsFinished = true;
            Utilities.IsFinishedAction?.Invoke();
        }

        /// <summary>
        /// Sets the flag first, then runs the shared fail callback if one was set.
        /// </summary>
        public void OnIsFailed()
        {
            this.IsFailed = true;
            Utilities.IsFailedAction?.Invoke();
        }
    }
}

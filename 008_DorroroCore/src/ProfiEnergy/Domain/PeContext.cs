/*
 * Runs a state machine for reading one device. It keeps the current state and hands itself to each
 * state when that state is entered. States move on by naming a type, which the state factory
 * resolves. Start must come first, because it stores the device and enters the initial state. The
 * initial state is then dropped, so afterwards states are reached only through currentState. The
 * context also carries the read option and the per-run list of measurement ids that states read.
 */
using System.Collections.Generic;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using Dorroro.Domain;

namespace Dorroro.Core.ProfiEnergy.Domain
{
    internal class PeContext
    {
        private readonly IPeStateFactory peStateFactory;
        private IPeState initialState;
        private IPeState currentState;

        /// <summary>
        /// These are the 22 measurement ids a new context starts with. Each context copies them
        /// into its own RemainingMeasurementIds list, so changing that list never touches this set.
        /// </summary>
        private static readonly HashSet<ushort> measurementIds = new HashSet<ushort>
        {
            1,
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            13,
            14,
            15,
            16,
            17,
            18,
            19,
            20,
            21,
            210,
            211,
            212,
            213
        };

        public PeContext(IPeStateFactory peStateFactory, IPeState initialState, bool readMeasurementData)
        {
            this.peStateFactory = peStateFactory;
            this.initialState = initialState;
            RemainingMeasurementIds = new List<ushort>(measurementIds);
            ReadMeasurementData = readMeasurementData;
        }

        public IDevice Device
        {
            get;
            private set;
        }

        public bool ReadMeasurementData
        {
            get;
            private set;
        }

        public List<ushort> RemainingMeasurementIds
        {
            get;
            internal set;
        }

        public void Start(IDevice device)
        {
            Device = device;
            TransitionToState(initialState);
            // After this the context holds the initial state only as currentState, until a
            // transition replaces it.
            initialState = null;
        }

        public void Cancel()
        {
            currentState.Cancel(this);
        }

        public void TransitionToState<T>() where T : PeStateBase
        {
            var nextState = peStateFactory.Create<T>();
            TransitionToState(nextState);
        }

        /// <summary>
        /// currentState is set before EnterState runs, so a state that transitions again from
        /// inside EnterState leaves the context on that later state.
        /// </summary>
        private void TransitionToState(IPeState state)
        {
            currentState = state;
            currentState.EnterState(this);
        }
    }
}

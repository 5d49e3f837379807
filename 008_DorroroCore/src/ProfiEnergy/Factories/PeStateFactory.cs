/*
 * Creates ProfiEnergy states by resolving them from the Unity container, so each state gets its
 * constructor dependencies from the container registrations.
 */
using Microsoft.Practices.Unity;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.Factories
{
    internal class PeStateFactory : IPeStateFactory
    {
        private readonly IUnityContainer unityContainer;

        public PeStateFactory(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        public T Create<T>() where T : PePlainStateBase
        {
            // Whether each call yields a new instance depends on how the container registered the
            // type.
            return unityContainer.Resolve<T>();
        }
    }
}

/*
 * Starts IO-Link data reading for a device by building the factory's old-implementation phase
 * chain and progressing its first phase. From there the phases drive the rest of the chain
 * themselves.
 */
using System;

using Dorroro.Common.Interfaces;
using Dorroro.Core.IoLink.Factories;
using Dorroro.Domain;

namespace Dorroro.Core.IoLink
{
   public class IolCallDataManager : IIolCallDataManager
   {
      private readonly IolCallPhaseFactory phaseFactory;

      public IolCallDataManager(IolCallPhaseFactory phaseFactory)
      {
         this.phaseFactory = phaseFactory ?? throw new ArgumentNullException(nameof(phaseFactory));
      }

      public void ReadData(IDevice device)
      {
         var start = this.phaseFactory.CreateOldIoLinkPhases(device);
         start.Progress();
      }
   }
}

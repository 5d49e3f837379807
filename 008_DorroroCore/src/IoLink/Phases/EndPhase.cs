/*
 * Terminates a phase chain. Progress does nothing, NextPhase points back to itself, and
 * registering a successor is ignored and returns this end phase.
 */
using Dorroro.Core.IoLink.Interfaces;

namespace Dorroro.Core.IoLink.Phases
{
   internal class EndPhase: IIolPhase
   {
      public bool CloseConnection
      {
         get;
         set;
      }

      public IIolPhase NextPhase
      {
         get
         {
            return this;
         }
      }

      public IIolPhase RegisterNextPhase(IIolPhase nextPhase)
      {
         return this;
      }

      public void Progress()
      {
         //Nothing to do here
      }
   }
}

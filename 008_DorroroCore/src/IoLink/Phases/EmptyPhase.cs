/*
 * A pass-through phase that only links to a next phase and forwards Progress to it, so it can
 * serve as the head of a chain.
 */
using System;

using Dorroro.Core.IoLink.Interfaces;

namespace Dorroro.Core.IoLink.Phases
{
   internal class EmptyPhase: IIolPhase
   {
      public bool CloseConnection
      {
         get;
         set;
      }

      public IIolPhase NextPhase
      {
         get;
         private set;
      }

      public IIolPhase RegisterNextPhase(IIolPhase nextPhase)
      {
         if (nextPhase == null)
         {
            throw new ArgumentNullException(nameof(nextPhase));
         }

         this.NextPhase = nextPhase;
         // Returns the argument rather than this, so registrations chain:
         // a.RegisterNextPhase(b).RegisterNextPhase(c).
         return nextPhase;
      }

      public void Progress()
      {
         // Does nothing when no next phase was registered.
         NextPhase?.Progress();
      }
   }
}

/*
 * Tracks how to choose a match for one model vertex: a best match, and a list of other candidates
 * that are handed out one at a time. Results and costs start as empty dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using Dorroro.TopologyControl.CustomGraph;

namespace Dorroro.TopologyControl.Helpers
{
    public class GuessState
    {
        public GuessState(DorroroVertex model, DorroroVertex bestMatch, IList<DorroroVertex> availableMatches)
        {
            Model = model;
            BestMatch = bestMatch;
            AvailableMatches = availableMatches;
            // AvailableMatches is the caller's own list, so this removal changes it, and
            // FindNewMatch never hands out the best match.
            availableMatches.Remove(bestMatch);
            GuessResults = new Dictionary<DorroroVertex, int>();
            GuessCosts = new Dictionary<DorroroVertex, int>();
        }

        public DorroroVertex Model { get; set; }

        public DorroroVertex BestMatch { get; set; }

        public DorroroVertex CurrentMatch { get; set; }
        
        public IList<DorroroVertex> AvailableMatches { get; set; }
        
        public Dictionary<DorroroVertex, int> GuessResults { get; set; }
        
        public Dictionary<DorroroVertex, int> GuessCosts { get; set; }

        public DorroroVertex FindNewMatch()
        {
            // Once the list is empty, CurrentMatch becomes null and null is returned, which shows
            // the candidates are used up.
            CurrentMatch = AvailableMatches.FirstOrDefault();
            // Taking the candidate out of the list means the next call moves on to the following
            // one.
            if (CurrentMatch != null) AvailableMatches.Remove(CurrentMatch);
            return CurrentMatch;
        }
    }
}

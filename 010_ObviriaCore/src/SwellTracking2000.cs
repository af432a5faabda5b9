/*
 * Builds SwellTracks from date-ordered steps of swell eyes. ComputeAllSwellTracks2 feeds each step
 * to AddEcheance, which wraps every eye between heights 2 and 40 in a one-eye track and links it
 * to the best-scoring track of the previous step. A track that is its parent's sole successor is
 * folded into the parent, and finished tracks go into a result list. Finalize pads tracks still
 * open at the end, gathers the root of each result, prunes each root to its longest chain and
 * keeps roots whose chain is long enough.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obviria.Core;

namespace Obviria.Core
{
    public class SwellTracking2000
    {
        private List<EcheanceSwellEyes> AllEcheances;

        /// <summary>
        /// Holds the pruned roots after ComputeAllSwellTracks2 and stays null before the first
        /// call. SwellTrack doesn't override Equals, so these sets compare tracks by reference.
        /// </summary>
        public HashSet<SwellTrack> SwellTracks;

        /// <summary>
        /// An ended track is recorded as a result only if its CumulativeLifeTime exceeds 4.
        /// </summary>
        const int MIN_CONSECUTIVE = 4;
        /// <summary>
        /// Eyes must be above 2 and below 40 to enter tracking.
        /// </summary>
        const int MIN_HEIGHT = 2;

        public SwellTracking2000()
        {
            AllEcheances = new List<EcheanceSwellEyes>();
        }

        public List<EcheanceSwellEyes> GetAllEcheances()
        {
            if (AllEcheances == null)
            {
                return null;
            }
            var returnList = new List<EcheanceSwellEyes>();
            returnList.AddRange(AllEcheances);
            return returnList;
        }
        public void Add(EcheanceSwellEyes echeanceSwellEyes)
        {
            AllEcheances.Add(echeanceSwellEyes);
            AllEcheances = AllEcheances.OrderBy(x => x.Date).ToList();
        }
        public void Clear()
        {
            AllEcheances = new List<EcheanceSwellEyes>();
        }

        #region Algo v2.00


        /// <summary>
        /// Steps are numbered from 1. On the first step there are no current tracks, so nothing
        /// matches and every eligible eye becomes a current track.
        /// </summary>
        public void ComputeAllSwellTracks2()
        {
            SwellTrack.UniqueIdAutoInc = 0;
            Stopwatch sw = Stopwatch.StartNew();


            var res = new List<SwellTrack>();
            var currentSwellTracks = new HashSet<SwellTrack>();
            var count = 0;
            foreach (var echeanceSwellEyes in AllEcheances)
            {
                count++;
                AddEcheance(echeanceSwellEyes, res, currentSwellTracks, count);
            }

            SwellTracks = Finalize(sw, res, currentSwellTracks);
        }

        /// <summary>
        /// Open tracks with CumulativeLifeTime above 2 get eight more references to their last eye
        /// and join the results. Example: a 3-eye root with a 4-eye child whose own 2-eye child is
        /// still open gives that child cumulative 9. It is padded to 10 eyes, so the root's post
        /// lifetime becomes 3 + 4 + 10 = 17, which passes the threshold of 10.
        /// </summary>
        private static HashSet<SwellTrack> Finalize(Stopwatch sw, List<SwellTrack> res, HashSet<SwellTrack> currentSwellTracks)
        {
            foreach (var currentSwellTrack in currentSwellTracks)
            {
                if (currentSwellTrack.CumulativeLifeTime > 2)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        currentSwellTrack.Add(currentSwellTrack.LastSwellEye);
                    }
                    res.Add(currentSwellTrack);
                }
            }

            var xx = sw.ElapsedMilliseconds;

            // keep ancestors. Most older ancestor
            var ancestorSwellTracks = new HashSet<SwellTrack>();
            // The set removes duplicate roots when several results descend from one ancestor.
            foreach (var item in res)
            {
                var ancest = item.UltimateAncestor;
                ancestorSwellTracks.Add(ancest);
            }
            var debugString = res.Count > 0 ? res[0].DebugPrint : null;

            // After pruning, each root describes one chain; the filter then drops roots whose
            // chain totals 10 eyes or fewer.
            foreach (var item in ancestorSwellTracks)
            {
                item.CleanSons();
            }

            ancestorSwellTracks = new HashSet<SwellTrack>(ancestorSwellTracks.Where(x => x.CumulativePostLifeTime > 10));
            return ancestorSwellTracks;
        }

        /// <summary>
        /// A step may have no eyes; age is then null.
        /// </summary>
        public void AddEcheance(EcheanceSwellEyes echeanceSwellEyes, List<SwellTrack> finalTracks, HashSet<SwellTrack> currentSwellTracks, int count)
        {
            var swellEyes = echeanceSwellEyes.SwellEyeList;
            var age = swellEyes.FirstOrDefault()?.Age;

            // Every eye is stamped with the step number, even eyes too small or too large to be
            // tracked.
            foreach (var item in swellEyes)
            {
                item.EcheanceNumber = count;
            }

            // first time?
            if (count == 0)
            {
                foreach (var item in swellEyes)
                {
                    var newSwellTrack = new SwellTrack(null, item);
                    if (item.Value < 40 && item.Value > MIN_HEIGHT)
                    {
                        currentSwellTracks.Add(newSwellTrack);
                    }
                }
                return;
            }

            // add potential new learners
            var nextSoloTracks = new HashSet<SwellTrack>();
            // A new track is built for every eye, so the id counter advances even for eyes that
            // are then discarded.
            foreach (var item in swellEyes)
            {
                var newSwellTrack = new SwellTrack(null, item);
                if (item.Value < 40 && item.Value > MIN_HEIGHT)
                {
                    nextSoloTracks.Add(newSwellTrack);
                }
            }
            PrintSwellTracksHigherThan("PRE currentSwellTracks", echeanceSwellEyes.Date, currentSwellTracks);
            PrintSwellTracksHigherThan("PRE nextSoloTracks", echeanceSwellEyes.Date, nextSoloTracks);

            // Each new track picks the previous-step track whose last eye scores lowest against
            // its own, accepting it below 20. Several new tracks may pick the same parent, which
            // forms a split.
            foreach (var currentSwellTrack in nextSoloTracks)
            {
                SwellTrack foundCurrentSwellTrack = null;
                var minScore = 10000.0;
                foreach (var previousTrack in currentSwellTracks)
                {
                    var score = currentSwellTrack.LastSwellEye.GetMatchingScore(previousTrack.LastSwellEye);
                    if (score < minScore)
                    {
                        minScore = score;
                        foundCurrentSwellTrack = previousTrack;
                    }
                }
                if (foundCurrentSwellTrack != null && minScore < 20)
                {
                    foundCurrentSwellTrack.AddNextSwellTrack(currentSwellTrack);
                    currentSwellTrack.AddPreviousSwellTrack(foundCurrentSwellTrack);

                    // The child joins the parent's family, so a family number follows a track
                    // through splits.
                    currentSwellTrack.Family = foundCurrentSwellTrack.Family;
                    Debug.WriteLine("Join Id=" + currentSwellTrack.UniqueId + " to master old Id=" + (foundCurrentSwellTrack.UniqueId));
                }
            }

            PrintSwellTracksHigherThan("MID currentSwellTracks", echeanceSwellEyes.Date, currentSwellTracks);
            PrintSwellTracksHigherThan("MID nextSoloTracks", echeanceSwellEyes.Date, nextSoloTracks);

            // clear solo tracks
            {
                var toRemoves = new HashSet<SwellTrack>();
                var toAdds = new HashSet<SwellTrack>();
                // Unmatched tracks stay in the set as new roots. A track whose parent has several
                // children also stays, as a separate linked child.
                foreach (var item in nextSoloTracks)
                {
                    if (item.PreviousSwellTracks != null)
                    {
                        if (item.PreviousSwellTracks.Count == 1)
                        {
                            var oldSwellTrack = item.PreviousSwellTracks[0];
                            // A sole child is folded into its parent: its eye is appended, the
                            // parent's successor list goes back to null, and the parent takes the
                            // child's place in the next active set. Example: a 3-eye track with
                            // one matched eye becomes a 4-eye track.
                            if (oldSwellTrack.NextSwellTracks.Count == 1)
                            {
                                oldSwellTrack.NextSwellTracks = null;
                                oldSwellTrack.Add(item.LastSwellEye);
                                toRemoves.Add(item);
                                toAdds.Add(oldSwellTrack);
                            }
                        }
                        else
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                    }
                }

                PrintSwellTracksHigherThan("toRemoves", echeanceSwellEyes.Date, toRemoves);
                PrintSwellTracksHigherThan("toAdd", echeanceSwellEyes.Date, toAdds);

                foreach (var item in toRemoves)
                {
                    nextSoloTracks.Remove(item);
                }
                foreach (var item in toAdds)
                {
                    nextSoloTracks.Add(item);
                }


                // set / remove final tracks

                foreach (var previousTrack in currentSwellTracks)
                {
                    if (!nextSoloTracks.Contains(previousTrack))
                    {
                        // A sole child is always folded in above, so an ended track with exactly
                        // one child is not expected here.
                        if (previousTrack.NextSwellTracks != null && previousTrack.NextSwellTracks.Count == 1)
                        {
                            System.Diagnostics.Debugger.Break();
                        }

                        if (!previousTrack.HasChildren && previousTrack.CumulativeLifeTime > MIN_CONSECUTIVE)
                        {
                            finalTracks.Add(previousTrack);
                        }
                    }
                }

                PrintSwellTracksHigherThan("currentSwellTracks", echeanceSwellEyes.Date, currentSwellTracks);
                PrintSwellTracksHigherThan("nextSoloTracks", echeanceSwellEyes.Date, nextSoloTracks);


                // The caller's set is updated in place, so the same instance carries the active
                // tracks into the next call.
                currentSwellTracks.Clear();
                foreach (var track in nextSoloTracks)
                {
                    currentSwellTracks.Add(track);
                }
            }
        }

        /// <summary>
        /// Compares each track's MaxHeight against minHeight (12 by default) and keeps the result
        /// in a local flag, so calls leave all tracking state unchanged.
        /// </summary>
        private void PrintSwellTracksHigherThan(string prefix, DateTime date, HashSet<SwellTrack> swellTracks, float minHeight = 12)
        {
            bool first = true;
            foreach (var track in swellTracks)
            {
                if (track.MaxHeight > minHeight)
                {
                    first = false;
                }
            }
        }
        #endregion Algo v2.00
    }
}

/*
 * Represents a run of swell eyes linked to earlier and later runs, so that splits form a tree in
 * which a run whose successor split stays as a parent with several children. The recursive
 * properties walk these links: UltimateAncestor climbs to a root, NbAncestors, NbBranches and the
 * cumulative lifetimes measure the graph, and CleanSons prunes it to the longest chain. Lifetimes
 * are counted in eyes. The static counter is shared by all instances, so a fresh run resets it
 * before creating tracks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.Core
{
    [System.Diagnostics.DebuggerDisplay("({DebugPrint}")]
    public class SwellTrack
    {
        /// <summary>
        /// Null until a link is added; HasAncestor and HasChildren test only for null, so a list
        /// emptied later still counts as present.
        /// </summary>
        public List<SwellTrack> PreviousSwellTracks;
        public List<SwellTrack> NextSwellTracks;

        public List<SwellEye> SwellEyes;
        /// <summary>
        /// Each constructor call takes the current value and then increments it.
        /// </summary>
        public static int UniqueIdAutoInc = 0;
        public int UniqueId;
        public int Family;

        public SwellTrack(SwellTrack previousSwellTrack, SwellEye swellEye)
        {
            UniqueId = UniqueIdAutoInc;
            // Family starts equal to the new id; a caller may replace it with the family of a
            // matched parent.
            Family = UniqueIdAutoInc;
            UniqueIdAutoInc++;
            SwellEyes = new List<SwellEye>();
            SwellEyes.Add(swellEye);
            if (previousSwellTrack != null)
            {
                PreviousSwellTracks = new List<SwellTrack>();
                PreviousSwellTracks.Add(previousSwellTrack);
            }
        }

        /// <summary>
        /// Follows a single parent directly. With several parents it follows the one with the most
        /// ancestors, the first such parent winning ties, until it reaches a track with no parents.
        /// </summary>
        public SwellTrack UltimateAncestor
        {
            get
            {
                if (PreviousSwellTracks == null)
                {
                    return this;
                }

                if (PreviousSwellTracks.Count == 1)
                {
                    return PreviousSwellTracks[0].UltimateAncestor;
                }

                SwellTrack bestTrack = null;
                int mostAncestors = -1;

                foreach (var previousSwellTrack in PreviousSwellTracks)
                {
                    var nbAncestors = previousSwellTrack.NbAncestors;
                    if (nbAncestors > mostAncestors)
                    {
                        mostAncestors = nbAncestors;
                        bestTrack = previousSwellTrack;
                    }
                }

                // Starting at -1 means the first parent is always chosen, so bestTrack is never null here.
                return bestTrack.UltimateAncestor;
            }
        }

        public bool HasAncestor
        {
            get
            {
                return PreviousSwellTracks != null;
            }
        }

        public int NbImmediateAncestors
        {
            get
            {
                if (PreviousSwellTracks == null)
                {
                    return 0;
                }

                return (PreviousSwellTracks.Count);
            }
        }

        public int NbImmediateChilds
        {
            get
            {
                if (NextSwellTracks == null)
                {
                    return 0;
                }

                return (NextSwellTracks.Count);
            }
        }

        public bool HasChildren
        {
            get
            {
                return NextSwellTracks != null;
            }
        }

        /// <summary>
        /// Links only this side; the child's back link comes from a separate AddPreviousSwellTrack
        /// call.
        /// </summary>
        public void AddNextSwellTrack(SwellTrack swellTrack)
        {
            if (NextSwellTracks == null)
            {
                NextSwellTracks = new List<SwellTrack>();
            }
            NextSwellTracks.Add(swellTrack);
        }

        /// <summary>
        /// A track is expected to get one parent through this method. A second parent is still
        /// appended after the break, which only stops an attached debugger.
        /// </summary>
        public void AddPreviousSwellTrack(SwellTrack swellTrack)
        {
            if (PreviousSwellTracks == null)
            {
                PreviousSwellTracks = new List<SwellTrack>();
            }
            else
            {
                System.Diagnostics.Debugger.Break();
            }
            PreviousSwellTracks.Add(swellTrack);
        }

        public float MaxHeight
        {
            get
            {
                var maxHeight = SwellEyes.Max(se => se.Value);
                return maxHeight;
            }
        }

        /// <summary>
        /// Visits ancestors recursively, reaching a shared ancestor once per path.
        /// </summary>
        public void CheckAncestorsCoolness()
        {
            int lastEcheanceNumber = SwellEyes[0].EcheanceNumber;

            if (PreviousSwellTracks != null)
            {
                foreach (var prev in PreviousSwellTracks)
                {
                    prev.CheckAncestorsCoolness();
                }
            }
        }

        /// <summary>
        /// Removing leaves an empty list rather than null, so HasChildren stays true.
        /// </summary>
        public void RemoveChild(SwellTrack child)
        {
            if (NextSwellTracks.Contains(child))
            {
                NextSwellTracks.Remove(child);
            }
            else
            {
                System.Diagnostics.Debugger.Break();
            }
        }


        /// <summary>
        /// The constructor seeds one eye, so Last has an element unless the list is replaced.
        /// </summary>
        public SwellEye LastSwellEye
        {
            get
            {
                if (SwellEyes == null)
                {
                    return null;
                }

                return (SwellEyes.Last());
            }
        }

        /// <summary>
        /// The eye is stored as given, so the same instance can be added more than once.
        /// </summary>
        public void Add(SwellEye swellEye)
        {
            SwellEyes.Add(swellEye);
        }

        /// <summary>
        /// Counts stored eyes, repeated instances included.
        /// </summary>
        public int LifeTime
        {
            get
            {
                return (SwellEyes.Count);
            }
        }

        /// <summary>
        /// Counts parents plus their own counts recursively, so an ancestor reached through two
        /// paths is counted twice. Example: A parent of B and B parent of C give C 1 + (1 + 0) = 2.
        /// </summary>
        public int NbAncestors
        {
            get
            {
                var res = 0;
                if (PreviousSwellTracks != null)
                {
                    res += PreviousSwellTracks.Count;
                    foreach (var item in PreviousSwellTracks)
                    {
                        res += item.NbAncestors;
                    }
                }

                return (res);
            }
        }

        /// <summary>
        /// This run's eyes plus the longest single ancestor chain, not the sum of all parents.
        /// Example: parents with cumulative 3 and 5 under a 4-eye track give 4 + 5 = 9.
        /// </summary>
        public int CumulativeLifeTime
        {
            get
            {
                var cumulated = 0;
                if (PreviousSwellTracks != null)
                {
                    foreach (var item in PreviousSwellTracks)
                    {
                        var itemLifeTime = item.CumulativeLifeTime;
                        if (itemLifeTime > cumulated)
                        {
                            cumulated = itemLifeTime;
                        }
                    }
                }

                return LifeTime + cumulated;
            }
        }

        /// <summary>
        /// Keeps only the child with the highest CumulativePostLifeTime (the first one on ties),
        /// recurses into it, and repeats downward, so the subtree below becomes a single chain.
        /// Dropped children are not modified and still list this track as a parent.
        /// </summary>
        public void CleanSons()
        {
            if (NextSwellTracks != null && NextSwellTracks.Count > 0)
            {
                if (NextSwellTracks.Count == 1)
                {
                    NextSwellTracks[0].CleanSons();
                }
                else
                {
                    var bestPostLifeTime = -1;
                    SwellTrack bestSwellTrack = null;
                    foreach (var nextSwellTrack in NextSwellTracks)
                    {
                        var cumuled = nextSwellTrack.CumulativePostLifeTime;
                        if (cumuled > bestPostLifeTime)
                        {
                            bestSwellTrack = nextSwellTrack;
                            bestPostLifeTime = cumuled;
                        }
                    }

                    bestSwellTrack.CleanSons();
                    NextSwellTracks = new List<SwellTrack>() { bestSwellTrack };
                }
            }
        }


        /// <summary>
        /// Each child is scored by its own CumulativePostLifeTime, so this value is this run plus
        /// the longest chain of runs after it.
        /// </summary>
        public int CumulativePostLifeTime
        {
            get
            {
                var cumulated = 0;
                if (NextSwellTracks != null)
                {
                    foreach (var item in NextSwellTracks)
                    {
                        var itemLifeTime = item.CumulativePostLifeTime;
                        if (itemLifeTime > cumulated)
                        {
                            cumulated = itemLifeTime;
                        }
                    }
                }

                return LifeTime + cumulated;
            }
        }



        /// <summary>
        /// Each node with k children adds k - 1, summed over the subtree; a leaf or single child
        /// adds 0. Example: three leaf children give 2.
        /// </summary>
        public int NbBranches
        {
            get
            {
                var res = 0;
                if (NextSwellTracks != null)
                {
                    res = NextSwellTracks.Count - 1;
                    foreach (var item in NextSwellTracks)
                    {
                        res += item.NbBranches;
                    }
                }

                return (res);
            }
        }


        /// <summary>
        /// Read by the DebuggerDisplay attribute; each read walks the graph several times through
        /// the recursive properties, and Single appears only for tracks with several parents.
        /// </summary>
        public string DebugPrint
        {
            get
            {
                var line = "SwellTrack: ";
                line += "[Fam=" + Family + "]";
                line += "[Id=" + UniqueId + "]";
                line += "[LifeTime = " + CumulativeLifeTime + "] ";
                if (PreviousSwellTracks != null && PreviousSwellTracks.Count > 1)
                {
                    line += "[Single = " + LifeTime + "] ";
                }
                if (NbAncestors > 0)
                {
                    line += "[Ancestors = " + NbAncestors + "] ";
                }
                if (NbBranches > 0)
                {
                    line += "[NbBranches = " + NbBranches + "] ";
                }
                line += "[MaxH=" + MaxHeight + "]";
                return line;
            }
        }
    }
}

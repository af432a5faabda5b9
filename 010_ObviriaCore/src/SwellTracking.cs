/*
 * Labels swell eyes across date-ordered steps by greedy matching with the previous step. A close
 * enough match inherits the previous eye's id and age, and any other eye starts a new major id.
 * Correlate makes two passes: the first assigns Id and Age step by step, the second writes to
 * every eye, as LifeTime, the largest age reached under its major id. Add keeps steps sorted by
 * Date, so Correlate walks them in time order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obviria.Core;

namespace Obviria.Core
{
    public class SwellTracking
    {
        private List<EcheanceSwellEyes> AllEcheances;


        public SwellTracking()
        {
            AllEcheances = new List<EcheanceSwellEyes>();
        }

        /// <summary>
        /// Returns a new list, so callers can't reorder the stored one; the step objects themselves
        /// are shared.
        /// </summary>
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
            // Re-sorted on each insert; OrderBy is stable, so steps with equal dates keep their
            // insertion order.
            AllEcheances = AllEcheances.OrderBy(x => x.Date).ToList();
        }
        public void Clear()
        {
            AllEcheances = new List<EcheanceSwellEyes>();
        }

        public void Correlate()
        {
            Stopwatch sw = Stopwatch.StartNew();
            // The counters live for one call, so ids are unique within a Correlate run and a
            // second call renumbers from 1.
            int nextMajorId = 1;
            int nextMinorId = 1;

            EcheanceSwellEyes previousSwellEyes = null;

            var idsCount = new Dictionary<SwellEyeId, int>();
            var maxAgeByMajorId = new Dictionary<int, int>();
            foreach (EcheanceSwellEyes swellEyes in AllEcheances)
            {
                if (previousSwellEyes == null)
                {
                    // First step: every eye gets a new major id with minor 0 and a starting Age of
                    // 6, while its recorded maximum age is 0.
                    for (int i = 0; i < swellEyes.SwellEyeList.Count; i++)
                    {
                        swellEyes.SwellEyeList[i].Id = new SwellEyeId { MajorId = nextMajorId++, MinorId = 0 };
                        idsCount[swellEyes.SwellEyeList[i].Id] = 0;
                        maxAgeByMajorId[swellEyes.SwellEyeList[i].Id.MajorId] = 0;
                        swellEyes.SwellEyeList[i].Age = 6;
                    }
                    previousSwellEyes = swellEyes;
                    continue;
                }


                int eyeCount = swellEyes.SwellEyeList.Count;
                for (int i = 0; i < eyeCount; i++)
                {
                    var swellEye = swellEyes.SwellEyeList[i];
                    // Each eye takes the previous-step eye with the lowest score; several eyes may
                    // pick the same one.
                    double minScore = 100000;
                    SwellEye bestMatch = null;
                    foreach (var swellEyePrevious in previousSwellEyes.SwellEyeList)
                    {
                        double score = swellEye.GetMatchingScore(swellEyePrevious);
                        if (score < minScore)
                        {
                            minScore = score;
                            bestMatch = swellEyePrevious;
                        }
                    }

                    // The score must be below 20 to inherit. For example, a score of 27.9 starts a
                    // new major id with Age 0.
                    if (bestMatch != null && minScore < 20)
                    {
                        swellEye.Id = bestMatch.Id;
                        swellEye.Age = bestMatch.Age + 1;

                        // If an earlier eye in this step already holds that id, this one keeps the
                        // major id but takes a fresh minor id from a counter shared across the
                        // whole call.
                        for (int j = 0; j < i; j++)
                        {
                            if (swellEyes.SwellEyeList[j].Id == swellEye.Id)
                            {
                                swellEye.Id.MinorId = nextMinorId++;
                            }
                        }
                    }
                    else
                    {
                        swellEye.Id = new SwellEyeId { MajorId = nextMajorId++, MinorId = 0 };
                        swellEye.Age = 0;
                    }

                    // Keeps the largest Age seen for each major id across all steps.
                    int prevAge;
                    if (!maxAgeByMajorId.TryGetValue(swellEye.Id.MajorId, out prevAge))
                    {
                        maxAgeByMajorId[swellEye.Id.MajorId] = swellEye.Age;
                    }
                    else
                    {
                        if (prevAge < swellEye.Age)
                        {
                            maxAgeByMajorId[swellEye.Id.MajorId] = swellEye.Age;
                        }
                    }
                }

                previousSwellEyes = swellEyes;
            }
            // This pass needs the first one complete, because a major id's maximum age is known
            // only after its last step.
            foreach (EcheanceSwellEyes swellEyes in AllEcheances)
            {
                for (int i = 0; i < swellEyes.SwellEyeList.Count; i++)
                {
                    swellEyes.SwellEyeList[i].LifeTime = maxAgeByMajorId[swellEyes.SwellEyeList[i].Id.MajorId];
                }
            }

            var elapsed = sw.ElapsedMilliseconds;
        }


    }
}

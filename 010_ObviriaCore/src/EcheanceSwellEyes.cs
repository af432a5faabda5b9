/*
 * Holds the swell eyes for one date and offers filtering by value and by bounds, interpolation
 * toward another date's eyes, and a text dump. The filters replace SwellEyeList with a new list
 * rather than editing it in place.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.Core
{
    public class EcheanceSwellEyes
    {
        public List<SwellEye> SwellEyeList;
        public DateTime Date;

        public EcheanceSwellEyes(DateTime date)
        {
            SwellEyeList = new List<SwellEye>();
            Date = date;
        }
        public EcheanceSwellEyes(List<SwellEye> pts, DateTime date)
        {
            SwellEyeList = pts;
            Date = date;
        }

        /// <summary>
        /// Keeps only eyes whose Value is strictly greater, so eyes equal to the threshold are
        /// removed.
        /// </summary>
        public void RemoveItemWithValueUnder(float value)
        {
            List<SwellEye> lst = SwellEyeList.Where(item => item.Value > value).ToList();
            SwellEyeList = lst;
        }

        /// <summary>
        /// Note the argument order: minX, maxY, maxX, minY. The bounds are inclusive, so an eye
        /// exactly on an edge is kept.
        /// </summary>
        public void RemoveOutside(float minX, float maxY, float maxX, float minY)
        {
            List<SwellEye> lst = new List<SwellEye>();
            foreach (SwellEye eye in SwellEyeList)
            {
                if (eye.Pt.X < minX) continue;
                if (eye.Pt.X > maxX) continue;
                if (eye.Pt.Y > maxY) continue;
                if (eye.Pt.Y < minY) continue;
                lst.Add(eye);
            }
            SwellEyeList = lst;
        }

        /// <summary>
        /// Pairs each eye with its counterpart in other by Id and interpolates it by coef01. The
        /// result keeps this instance's Date. Eyes with no counterpart, and eyes found only in
        /// other, are left out.
        /// </summary>
        public EcheanceSwellEyes Interpolate(EcheanceSwellEyes other, double coef01)
        {
            EcheanceSwellEyes res;
            if (coef01 == 0)
            {
                // At 0 or 1 the existing instance itself is returned, not a new one, so changes to
                // the result affect that instance.
                res = this;
            }
            else if (coef01 == 1)
            {
                res = other;
            }
            else
            {
                res = new EcheanceSwellEyes(Date);
                foreach (SwellEye eye in SwellEyeList)
                {
                    // find in other
                    List<SwellEye> find = other.SwellEyeList.Where(x => x.Id.MajorId == eye.Id.MajorId).ToList();
                    // A unique MajorId match is used directly, even if the full Id differs.
                    if (find.Count() == 0) continue;
                    if (find.Count() == 1)
                    {
                        SwellEye fused = eye.Interpolate(find[0], coef01);
                        res.SwellEyeList.Add(fused);
                    }
                    else
                    {
                        // With several MajorId matches, only an exact Id match is interpolated; if
                        // there is none, the eye is dropped.
                        SwellEye same_id = other.SwellEyeList.Where(x => x.Id == eye.Id).FirstOrDefault();
                        if (same_id != null)
                        {
                            SwellEye fused = eye.Interpolate(same_id, coef01);
                            res.SwellEyeList.Add(fused);
                        }
                    }
                }
            }
            return res;
        }

        public override String ToString()
        {
            string txt = "";
            if (SwellEyeList == null)
            {
                txt = "No Swell Eyes (NULL)";
            }
            else if (SwellEyeList.Count == 0)
            {
                txt = "No Swell Eyes (Count==0)";
            }
            else
            {
                // Eyes are listed by MajorId then MinorId as #id[age](x,y | value), separated by
                // four spaces.
                foreach (SwellEye eye in SwellEyeList.OrderBy(x => x.Id.MajorId).ThenBy(x => x.Id.MinorId))
                {
                    txt += "#" + eye.Id.ToString() + "[" + eye.Age.ToString() + "]" + "(" + eye.Pt.X.ToString() + "," + eye.Pt.Y.ToString() + " | " + eye.Value.ToString() + ")" + "    ";
                }
            }
            return txt;
        }
    }
}

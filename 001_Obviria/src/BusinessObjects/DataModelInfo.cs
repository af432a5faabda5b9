/*
 * Parses and formats short text tokens naming a data model, optionally with a fixed grid point.
 * TryParse is static and fills only its out values, never DataModelFID. Formatte writes only the
 * "Model:" form, which TryParse reads back with an empty point.
 */
using System;
using System.Globalization;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    public class DataModelInfo
    {
        public int DataModelFID;

        /// <summary>
        /// Accepts three forms. "#" succeeds with an empty point and FID -1. "x;y;fid" takes three
        /// integers, so "12;34;5" gives (12, 34) and 5. Text containing "Model:" has every
        /// occurrence removed before parsing the rest, and the integer style allows surrounding
        /// spaces, so "Model: 7" gives 7. Any other shape, a failed number or an exception such as
        /// from null text returns false, with the outputs reset to Empty and -1.
        /// </summary>
        public static bool TryParse(string text, out Point2D Point2DFixed,
            out int modelFID)
        {
            Point2DFixed = Point2D.Empty;
            modelFID = -1;
            var result = false;
            try
            {
                if (text == "#")
                {
                    result = true;
                    Point2DFixed = Point2D.Empty;
                    modelFID = -1;
                }
                else
                {
                    var tmp = text.Split(';');

                    if (tmp.Length == 3)
                    {
                        int x;
                        result = int.TryParse(tmp[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x);
                        if (result)
                        {
                            int y;
                            result = int.TryParse(tmp[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y);
                            if (result)
                            {
                                Point2DFixed = new Point2D(x, y);

                                int modelFid;
                                result = int.TryParse(tmp[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out modelFid);
                                if (result)
                                {
                                    modelFID = modelFid;
                                }
                            }
                        }
                    }
                    else if (text.Contains("Model:"))
                    {
                        int modelFid;
                        result = int.TryParse(text.Replace("Model:", ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out modelFid);
                        if (result)
                        {
                            modelFID = modelFid;
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            if (!result)
            {
                Point2DFixed = Point2D.Empty;
                modelFID = -1;
            }
            return result;
        }

        public string Formatte()
        {
            return $"Model:{DataModelFID}";
        }
    }
}

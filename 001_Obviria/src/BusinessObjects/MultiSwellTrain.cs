/*
 * Splits a swell time series into trains of similar consecutive swell components and plots them.
 * AnalyseSwell takes the primary component as one train over all dates. It then follows four
 * component slots item by item, opening a train when a slot has data and closing it when the next
 * value is too far from the train's last one. Raccomode then repeatedly joins trains whose end and
 * start are an exact gap apart and close in value. Draw plots every train as height over time and
 * labels period and direction at the cursor's nearest date or at train ends.
 */
using GenDrawing;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;
using Obviria.CoreGeo;
using ReefExplorer;

namespace Obviria.BusinessObjects
{

    public class MultiSwellTrain : List<SwellTrain> {

        public GenBitmap Draw(Size2D size) {
            return Draw(size, Point2D.Empty);
        }

        public GenBitmap Draw(Size2D size, Point2D cursor) {

            // Reseeding the shared colour generator with 0 makes each call draw the same colour
            // sequence, so a given train order gets the same colours on every redraw.
            GenColor._StaticRandom = new Random(0);

            var image = GenBitmap.FromSize(size, false);
            using (var graph = GenGraphics.FromImage(image)) {
                var canvas = new OrthoGraphicsCanvas(graph, size, this.Count);
                canvas.ProportionalStretch = false;

                int index = 0;

                bool first = true;
                foreach (var train in this) {
                    if (train != null) {
                        var _serieColor = GenColor.Random(GenColor.RandomColorType.Bright);
                        // The first non-null train, which AnalyseSwell fills with the primary
                        // component, is drawn in semi-transparent red instead of a random colour.
                        if (first) {
                            _serieColor = GenColor.FromArgb(100, GenColor.Red);
                            first = false;
                        }

                        double[] data = (from x in train select (double)x.Item2.Height).ToArray();
                        DateTime[] dates = (from x in train select x.Item1).ToArray();

                        canvas.SetData(index, dates, data, _serieColor, GenColor.Transparent);
                        index++;
                    }
                }

                canvas.AutoComputeMinMaxDatesBound();

                graph.Clear(GenColor.Black);

                canvas.Render(1f);

                // Without a cursor, nearest stays MinValue, so the 6-hour test below holds for
                // every train and all train ends get labels.
                DateTime nearest = DateTime.MinValue;
                if (!cursor.IsEmpty) {
                    // Only horizontal pixel distance counts, so the date is projected with a zero
                    // value. Because the comparison is strict, ties go to the item visited first.
                    var min = 999999f;
                    foreach (var train in this) {
                        foreach (var i in train) {
                            var date = i.Item1;
                            var point = canvas.OrthoGraphics.Projector.PosToPixel(new OrthoPoint(date, 0));
                            var dist = Math.Abs(point.X - cursor.X);
                            if (dist < min) {
                                min = dist;
                                nearest = date;
                            }
                        }
                    }

                    // Every train with an item at exactly the nearest date gets a point and a
                    // "period|direction" label; period 11.26 and direction 275.8 give "11.3|275".
                    foreach (var train in this) {
                        foreach (var i in train) {
                            var date = i.Item1;
                            if (date == nearest) {
                                var s = $"{i.Item2.Period:0.0}|{(int)i.Item2.Direction.Degree360}";
                                canvas.DrawPoint(date, i.Item2.Height, 5);
                                canvas.DrawText(date, i.Item2.Height, s, 12);
                            }
                        }
                    }
                }


                // Small end labels within 6 hours of the cursor date are left out. The last item
                // is labelled only when the first one was, and a single-item train gets one label.
                foreach (var train in this) {
                    var first2 = train.First();


                    if (Math.Abs((nearest - first2.Item1).TotalHours) >= 6) {
                        var s = $"{first2.Item2.Period:0.0}|{(int)first2.Item2.Direction.Degree360}";
                        canvas.DrawText(first2.Item1, first2.Item2.Height, s, 6);

                        if (train.Count > 1) {
                            var last = train.Last();
                            if (Math.Abs((nearest - last.Item1).TotalHours) >= 6) {
                                var s2 = $"{last.Item2.Period:0.0}|{(int)last.Item2.Direction.Degree360}";
                                canvas.DrawText(last.Item1, last.Item2.Height, s2, 6);
                            }
                        }
                    }
                }

            }
            return image;
        }


        /// <summary>
        /// MAX_DISTANCE limits the weighted DiffPercent distance between consecutive values, using
        /// hsCoef, tpCoef and dirCoef. The input is copied into a new Swell first.
        /// </summary>
        public static MultiSwellTrain AnalyseSwell(Swell swellOriginal, float MAX_DISTANCE = 50, float hsCoef = 100, float tpCoef = 100, float dirCoef = 2) {
            float d;
            var swell = new Swell(swellOriginal);

            var ret = new MultiSwellTrain();

            //first swell:
            var first = new SwellTrain();
            // The primary component becomes one train over every date, with no NoData check and no
            // splitting.
            foreach (var item in swell) {
                first.Add((item.Date, item.GetSwell(0)));
            }
            ret.Add(first);

            // Slot 0 reads component -1 and slots 1 to 3 read their own index, so the slots cover
            // components -1, 1, 2 and 3.
            var lastSwells = new SwellTrain[4];
            foreach (var item in swell) {
                for (int i = 0; i < 4; i++) {

                    var swellIndx = i;
                    if (swellIndx == 0) {
                        swellIndx = -1;
                    }
                    var currentSwell = item.GetSwell(swellIndx);


                    var last = lastSwells[i];
                    if (last == null) {
                        if (currentSwell.Height != DataMatrix.NoData) {
                            last = new SwellTrain() { Index = swellIndx, Date = item.Date };
                            last.Add((item.Date, currentSwell));
                            lastSwells[i] = last;
                        }
                    }
                    else {


                        (DateTime lastDate, SwellDefinition lastSwell) = last.Last();
                        // d is the distance from the train's last point. A value below
                        // MAX_DISTANCE extends the train.
                        currentSwell.DiffPercent(lastSwell, hsCoef, tpCoef, dirCoef, out d);
                        if (d < MAX_DISTANCE) {
                            last.Add((item.Date, currentSwell));
                        }
                        else {
                            // Otherwise the train is closed into the result, and the slot restarts
                            // from the current value, or stays empty if that value is NoData.
                            ret.Add(last);
                            lastSwells[i] = null;
                            if (currentSwell.Height != DataMatrix.NoData) {
                                last = new SwellTrain() { Index = swellIndx, Date = item.Date };
                                last.Add((item.Date, currentSwell));
                                lastSwells[i] = last;
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < 4; i++) {
                var item = lastSwells[i];
                if (item != null) {
                    ret.Add(item);
                }
            }


            int num1 = 0;
            int num2;
            // Joins with the strictest threshold first, 5, 10 … 50 for MAX_DISTANCE 50, so the
            // closest continuations are chosen before looser ones; each pass repeats until nothing
            // joins. The float steps reach 1.0000001, hence the 1.05 bound for the last pass.
            for (float factor = 0.1f; factor <= 1.05f; factor += 0.1f) {
                while ((num2 = ret.Raccomode(new TimeSpan(1, 0, 0), factor * MAX_DISTANCE)) > 0) {
                    num1 += num2;
                }
            }

            // Gaps of 2 and 3 hours are joined only after all 1-hour joins, with limits scaled to
            // match; for a MAX_DISTANCE of 50, a 3-hour gap accepts distances below 150.
            while ((num2 = ret.Raccomode(new TimeSpan(2, 0, 0), MAX_DISTANCE * 2)) > 0) {
                num1 += num2;
            }

            while ((num2 = ret.Raccomode(new TimeSpan(3, 0, 0), MAX_DISTANCE * 3)) > 0) {
                num1 += num2;
            }

            return ret;
        }

        /// <summary>
        /// Joins a second train onto a first when it starts exactly maxSpan after the first ends
        /// and their touching points have a DiffPercent distance below maxDistance. The second
        /// train's items are appended to the first, and the second is removed from the list.
        /// Returns the number of joins, so callers repeat until it is 0.
        /// </summary>
        private int Raccomode(TimeSpan maxSpan, float maxDistance) {
            int num1 = 0;
            int count1 = this.Count;
            for (int index1 = 0; index1 < count1; ++index1) {
                SwellTrain swellTrain1 = this[index1];
                if (swellTrain1 != null) {
                    int count2 = this.Count;
                    for (int index2 = 0; index2 < count2; ++index2) {
                        SwellTrain swellTrain2 = this[index2];
                        if (swellTrain2 != null && swellTrain1 != swellTrain2) {
                            DateTime date = swellTrain1.Last<(DateTime, SwellDefinition)>().Item1;
                            // The gap must match in exact hours: a train ending at 06:00 and one
                            // starting at 07:00 match a 1-hour span, but a 90-minute gap never
                            // matches any pass.
                            if ((swellTrain2.First<(DateTime, SwellDefinition)>().Item1 - date).TotalHours == maxSpan.TotalHours) {
                                SwellDefinition train1End = swellTrain1.Last<(DateTime, SwellDefinition)>().Item2;
                                SwellDefinition train2Start = swellTrain2.First<(DateTime, SwellDefinition)>().Item2;
                                train1End.DiffPercent(train2Start, out float distance);
                                if (distance < maxDistance) {
                                    ++num1;
                                    // count1 shrinks with the list, so the outer loop stops at the
                                    // new end; the break lets each outer train join at most one
                                    // other per pass.
                                    --count1;
                                    this.RemoveAt(index2);
                                    foreach (var tuple in swellTrain2) {
                                        swellTrain1.Add(tuple);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return num1;
        }

    }
}

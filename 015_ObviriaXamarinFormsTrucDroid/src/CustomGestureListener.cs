/*
 * Turns Android gesture callbacks into events with Xamarin.Forms points: a press reports raw touch
 * coordinates through OhOnDown, and a single tap reports coordinates divided by the platform DPI
 * multiplier through OhOnTap, unless it lands on exactly the same raw position as the previous
 * tap.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using System;
using Obviria.Core;
using Obviria.XamarinForms.Services;
using Point = Xamarin.Forms.Point;
using Xamarin.Forms;

namespace Obviria.XamarinForms.Truc.Droid
{
    public class CustomGestureListener : GestureDetector.SimpleOnGestureListener
    {
        private static int SWIPE_THRESHOLD = 100;
        private static readonly int SWIPE_VELOCITY_THRESHOLD = 100;
        private Point2DF _PreviousTap = Point2DF.Empty;

        public event Action<Point> OhOnDown;
        public event Action<Point> OhOnTap;

        public override bool OnScroll(MotionEvent? e1, MotionEvent? e2, float distanceX, float distanceY)
        {
            return base.OnScroll(e1, e2, distanceX, distanceY);
        }

        public override bool OnDown(MotionEvent e)
        {
            OhOnDown?.Invoke(new Point(e.GetX(), e.GetY()));

            // Returning true consumes the down event, so the detector goes on to deliver the later
            // taps of this gesture.
            return true;
        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            Point2DF currentTap = MotionEventToPoint2DF(e);

            float dpiScale = DependencyService.Get<IPlatformSpecific>().GetDPIMultiplicator();
            // Division then truncation, e.g. x 301 with multiplier 2 gives 150.
            Point pointInDevicePixels = new Point((int)(e.GetX() / dpiScale), (int)(e.GetY() / dpiScale));

            // Compares raw, unscaled positions.
            if (currentTap != _PreviousTap)
            {
                OhOnTap?.Invoke(pointInDevicePixels);
            }

             _PreviousTap = currentTap;

            return base.OnSingleTapUp(e);
        }

        private Point2DF MotionEventToPoint2DF(MotionEvent e)
        {
            return new Point2DF(e.GetX(), e.GetY());
        }
    }
}

/*
 * Wraps the Android system vibrator service. CanVibrate and Vibration fetch it from the
 * application context on each call and dispose the wrapper afterwards. On Android versions before
 * Honeycomb, a vibrator is assumed to be present.
 */
using Android.OS;
using System;
using Android.Media;

namespace Obviria.Maui.Droid.Services;

public class Vibrate
{
    public bool CanVibrate
    {
        get
        {
            bool result;
            if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                using (var vib = (Android.OS.Vibrator?)global::Android.App.Application.Context
                    .GetSystemService(Android.Content.Context.VibratorService))
                {
                    result = vib!.HasVibrator;
                }
            }
            else
            {
                //assume all honeycomb 1-3.0 devices have vibrators
                result = true;
            }

            return result;
        }
    }

    public void Vibration(TimeSpan? vibrateSpan = null)
    {
        // A null span defaults to 500 ms, and a negative span is clamped to 0 below, e.g. -20 ms
        // becomes 0.
        double milliseconds = vibrateSpan?.TotalMilliseconds ?? 500;

        using (var vibrator = (Android.OS.Vibrator?)global::Android.App.Application.Context
            .GetSystemService(Android.Content.Context.VibratorService))
        {
            //assume all honeycomb 1-3.0 devices have vibrators
            if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb && !vibrator!.HasVibrator)
            {
                Console.WriteLine("Android device does not have vibrator.");
                return;
            }

            if (milliseconds < 0)
                milliseconds = 0;

            // A failing Vibrate call, such as one made without the VIBRATE permission, is logged
            // to the console instead of thrown.
            try
            {
                // The cast truncates fractional milliseconds, e.g. 12.7 becomes 12.
                vibrator!.Vibrate((int)milliseconds);
            }
            catch
            {
                Console.WriteLine("Unable to vibrate Android device, ensure VIBRATE permission is set.");
            }
        }
    }

    public void Special(int durationMs, float amplitudeCoef = 1f)
    {
    }
}

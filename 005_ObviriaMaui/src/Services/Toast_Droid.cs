/*
 * Shows a message as an Android toast built from the application context rather than an activity,
 * using the long display duration.
 */
using Toast = Android.Widget.Toast;
using AndroidApp = Android.App.Application;
using AndroidToastLength = Android.Widget.ToastLength;
using Android.Widget;
using Microsoft.Extensions.DependencyInjection;
using Obviria.Maui.Services;

namespace Obviria.Maui.Droid.Services
{
    public class Toast_Droid : IToast
    {
        public void Show(string message)
        {
            Toast.MakeText(AndroidApp.Context, message, AndroidToastLength.Long)!.Show();
        }
    }
}

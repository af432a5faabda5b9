/*
 * Shows message through the platform IToast, which CreateMauiApp must have registered before any
 * call.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Obviria.Maui.Services
{
    public static class Toaster
    {
        public static void Show(string message)
        {
            IToast toast = MauiProgram.ServiceProvider!.GetService<IToast>()!;
            toast.Show(message);
        }
    }
}

using CommunityToolkit.Maui;
using GenDrawing.GpuInterfaces;
using MELNERIO.Mobile.Business;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.DependencyInjection;
using Mopups.Hosting;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.Maui.Droid.Services;
using Obviria.Maui.Services;
using SkiaSharp.Views.Maui.Controls.Hosting;

namespace Obviria.Maui;

/// <summary>
/// The app's start: the MAUI app with its libraries and services, the local folders and
/// settings, then the boot of the data.
/// </summary>
public static class MauiProgram
{
    public static IServiceProvider ServiceProvider { get; private set; }

    public static TelemetryClient TelemetryClient { get; private set; }

    /// <summary>
    /// addPlatformServices registers the device's IPlatformSpecific and IToast; appDataDirectory is
    /// the app's data folder, the phone's own by default.
    /// </summary>
    public static MauiApp CreateMauiApp(Action<IServiceCollection>? addPlatformServices = null, string? appDataDirectory = null)
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseSkiaSharp()
            .ConfigureMopups()
            .UseMauiCommunityToolkit();

        addPlatformServices?.Invoke(builder.Services);
        builder.Services.AddSingleton<IFirebaseAnalytics, FirebaseAnalytics2>();

        var app = builder.Build();
        ServiceProvider = app.Services;
        // No connection string: page views are kept in memory and sent nowhere.
        TelemetryClient = new TelemetryClient(new TelemetryConfiguration());

        appDataDirectory ??= FileSystem.AppDataDirectory;
        LocalFilesAndFolders.Initialize(appDataDirectory);
        Magma.SetPlateform(Plateform.Android);
        Magma.ExperimentalFeatures = new ExperimentalFeatures(Path.Combine(appDataDirectory, "ExperimentalFeatures.json"));
        GpuObjectsFactoryInstance.SetInstance(new SoftwareGpuObjectsFactory());

        Magma.Booter.Start();
        return app;
    }
}

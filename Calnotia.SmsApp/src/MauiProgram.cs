/*
 * Builds the MAUI app. Shortcut actions are routed to App.HandleAppAction, App is the application
 * class, and the Open Sans and icon font files are registered under aliases so they can be named
 * by alias.
 */
namespace Calnotia.SmsApp;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();

        builder.ConfigureEssentials(static essentials =>
        {
            essentials
                .OnAppAction(App.HandleAppAction);
        });

        builder
            .UseMauiApp<App>()
            .ConfigureFonts(static fonts =>
            {
                // Définition des polices utilisées
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                // Each fa- file gets its own alias, so each style is picked by its own name.
                fonts.AddFont("fa-brands-400.ttf", "fa-brands");
                fonts.AddFont("fa-light-300.ttf", "fa-light");
                fonts.AddFont("fa-regular-400.ttf", "fa-regular");
                fonts.AddFont("fa-solid-900.ttf", "fa-solid");
            });

        return builder.Build();
    }
}

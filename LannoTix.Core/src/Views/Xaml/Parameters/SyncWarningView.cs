using System;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml;
using Mobile.Core.Models.Api;

namespace LannoTix.Core.Views.Xaml.Parameters;

/// <summary>
/// Avertissement avant d'activer ou de désactiver la synchronisation du cabinet : le changement
/// demande une synchronisation complète, lancée ici (SynchronizationView). L'avertissement se ferme
/// au retour de cette synchronisation, ou sur "Retour" sans rien changer.
/// </summary>
public class SyncWarningView : PopupPage
{
    private bool _lock;
    private bool _hasSynchronized;

    public SyncWarningView()
    {
        Title = "Synchronisation du cabinet";

        var toggleButton = new Button { Text = "Modifier la synchronisation", Margin = new Thickness(4) };
        toggleButton.Clicked += ToggleSync_OnClicked;

        var backButton = new Button { Text = "Retour", Margin = new Thickness(4) };
        if (Application.Current?.Resources.TryGetValue("SecondaryButton", out var style) == true)
        {
            backButton.Style = style as Style;
        }
        backButton.Clicked += async (s, e) => await Navigation.PopModalAsync();

        PageContent = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Margin = new Thickness(10),
                Children =
                {
                    new BsCallout
                    {
                        Title = " Nouvelle synchronisation nécessaire",
                        Text = "Pour activer (ou désactiver) la synchronisation du cabinet, une nouvelle synchronisation complète est nécessaire. \n \nSelon le nombre de praticiens et l'ancienneté du cabinet, cela peut prendre plusieurs minutes. Si cela est votre cas, branchez votre téléphone et connectez-vous au wifi. \n \nNe quittez pas l'application pendant la synchronisation.",
                        MessageType = MessageType.Warning
                    },
                    toggleButton,
                    backButton
                }
            }
        };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Back from the synchronisation: the warning has done its job.
        if (_hasSynchronized)
        {
            await Navigation.PopModalAsync();
        }
    }

    private async void ToggleSync_OnClicked(object sender, EventArgs e)
    {
        // A second tap must not flip the setting back while the synchronisation page opens.
        if (_lock) return;
        _lock = true;

        // The setting changes before SynchronizationView opens, so the full resynchronisation
        // uses the new scope.
        var userSettings = UserSettings.Current;
        userSettings.SyncOffice = !userSettings.SyncOffice;
        userSettings.Save();

        _hasSynchronized = true;
        await Navigation.PushModalAsync(new SynchronizationView(false));
        _lock = false;
    }
}

/*
 * Shows a saved crash report on a full-screen page and lets the user copy it, email it with a
 * diagnostic zip attached, or dismiss it. The constructor loads and formats the report once, and
 * that one formatted string feeds the label, the clipboard and the email body. When email
 * composing is unavailable, either by the support check or by FeatureNotSupportedException, the
 * report is copied to the clipboard instead. Continue clears the stored report and then runs the
 * OnContinue callback set by the host.
 */
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using LannoTix.Core.Services;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.CrashReport;

public partial class CrashReportPage : ContentPage
{
    /// <summary>
    /// Nullable, so the email subject uses ?. and a missing report leaves the date part empty
    /// instead of throwing.
    /// </summary>
    private readonly CrashReportData? _crashData;
    private readonly string _formattedReport;
    private Action? _onContinue;

    public Action? OnContinue
    {
        get => _onContinue;
        set
        {
            // Delegate equality compares target and method, so assigning the same callback again
            // raises no change notification.
            if (Equals(_onContinue, value))
            {
                return;
            }
            _onContinue = value;
            OnPropertyChanged(nameof(OnContinue));
        }
    }

    public CrashReportPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
        
        // Loading happens after InitializeComponent because CrashReportLabel is only created
        // there.
        _crashData = CrashReportService.LoadCrashReport();
        _formattedReport = CrashReportService.FormatReport(_crashData);
        
        CrashReportLabel.Text = _formattedReport;
    }

    /// <summary>
    /// An async void event handler catches everything itself so no exception escapes to the UI;
    /// alerts appear only when a MainPage exists.
    /// </summary>
    private async void CopyButton_OnClicked(object? sender, EventArgs e)
    {
        try
        {
            await Clipboard.Default.SetTextAsync(_formattedReport);
            if (Application.Current?.MainPage != null)
            {
                await Application.Current.MainPage.DisplayAlert("Copié", "Le rapport a été copié dans le presse-papiers.", "OK");
            }
        }
        catch (Exception ex)
        {
            if (Application.Current?.MainPage != null)
            {
                await Application.Current.MainPage.DisplayAlert("Erreur", $"Impossible de copier le rapport : {ex.Message}", "OK");
            }
        }
    }

    private async void EmailButton_OnClicked(object? sender, EventArgs e)
    {
        try
        {
            // Disables all three buttons during zip creation and compose; the finally block
            // re-enables them after success, early return or error.
            SetLoading(true);

            var zipPath = await CrashReportService.CreateDiagnosticZip(_crashData);

            if (!Email.Default.IsComposeSupported)
            {
                await Clipboard.Default.SetTextAsync(_formattedReport);
                if (Application.Current?.MainPage != null)
                {
                    await Application.Current.MainPage.DisplayAlert(
                        "Email non disponible",
                        "L'envoi d'email n'est pas supporté sur cet appareil. Le rapport a été copié dans le presse-papiers.",
                        "OK");
                }
                return;
            }

            var emailMessage = new EmailMessage
            {
                Subject = $"[CybeLor] Rapport de crash - {_crashData?.CrashDate:dd/MM/yyyy HH:mm}",
                Body = _formattedReport,
                To = new System.Collections.Generic.List<string> { "support@booking-app.example" }
            };

            // Attaches the zip only when a path came back and the file exists, so a failed zip
            // still leaves a text-only email.
            if (!string.IsNullOrEmpty(zipPath) && System.IO.File.Exists(zipPath))
            {
                emailMessage.Attachments = new System.Collections.Generic.List<EmailAttachment>
                {
                    new EmailAttachment(zipPath)
                };
            }

            await Email.Default.ComposeAsync(emailMessage);
        }
        catch (FeatureNotSupportedException)
        {
            await Clipboard.Default.SetTextAsync(_formattedReport);
            if (Application.Current?.MainPage != null)
            {
                await Application.Current.MainPage.DisplayAlert(
                    "Email non disponible",
                    "L'envoi d'email n'est pas supporté sur cet appareil. Le rapport a été copié dans le presse-papiers.",
                    "OK");
            }
        }
        catch (Exception ex)
        {
            if (Application.Current?.MainPage != null)
            {
                await Application.Current.MainPage.DisplayAlert("Erreur", $"Impossible de préparer l'envoi : {ex.Message}", "OK");
            }
        }
        finally
        {
            SetLoading(false);
        }
    }

    private void ContinueButton_OnClicked(object? sender, EventArgs e)
    {
        // Clears the report before the callback; with no OnContinue set, clearing is the only
        // effect.
        CrashReportService.ClearCrashReport();
        OnContinue?.Invoke();
    }

    /// <summary>
    /// One flag drives the spinner and all three buttons together, keeping their states consistent.
    /// </summary>
    private void SetLoading(bool isLoading)
    {
        LoadingIndicator.IsRunning = isLoading;
        LoadingIndicator.IsVisible = isLoading;
        EmailButton.IsEnabled = !isLoading;
        CopyButton.IsEnabled = !isLoading;
        ContinueButton.IsEnabled = !isLoading;
    }
}

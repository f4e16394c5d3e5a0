/*
 * Maps a push notification's data to a page to open, or null when there is none. Appointment
 * redirections look up the appointment and patient redirections look up the patient relation. If
 * that first lookup misses while the device is online, the matching repository is refreshed once
 * and the same lookup runs again. An SMS reminder yields an empty page, but only in the SMS app.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using LannoTix.Core.Views.Xaml.PatientViews;
using Mobile.Core.Helpers;
using System.Threading.Tasks;

namespace LannoTix.Core.Helpers;

public class PushNotificationHelper
{
    public static async Task<Page?> GetPageToOpen(PushNotificationDataModel pushData)
    {
        switch (pushData.NotificationRedirection)
        {
            case NotificationRedirection.Appointment:
                {
                    // A null id and a zero id both count as absent, so neither lookup nor refresh
                    // runs.
                    if (pushData.AppointmentId == null || pushData.AppointmentId == 0)
                        return null;

                    var appointmentId = pushData.AppointmentId.Value;
                    Page? page = await AppointmentPage(appointmentId);
                    if (page != null)
                        return page;
                    // When offline, a miss ends here without a refresh. When online, the
                    // appointment repository is refreshed and queried again, and a second miss
                    // still returns null.
                    if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
                        return null;
                    await MobileUnity.Resolve<AppointmentRepository>().Refresh();
                    return await AppointmentPage(appointmentId);
                }
            case NotificationRedirection.Patient:
            // All three patient redirections share one lookup. The redirection value itself is
            // handed to the patient view.
            case NotificationRedirection.PatientAppoitments:
            case NotificationRedirection.PatientNotifications:
                {
                    if (pushData.PatientId == null || pushData.PatientId == 0)
                        return null;

                    var patientId = pushData.PatientId.Value;
                    Page? page = await PatientPage(patientId, pushData.NotificationRedirection);
                    if (page != null)
                        return page;
                    if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
                        return null;
                    // A patient miss refreshes the patient repository, then the patient lookup
                    // is retried.
                    await MobileUnity.Resolve<PatientRepository>().Refresh();
                    return await PatientPage(patientId, pushData.NotificationRedirection);
                }
            case NotificationRedirection.SmsReminder:
                {
                    if (AppConfigMobile.IsSmsApp)
                    {
                        return new ContentPage();
                    }
                    // Outside the SMS app, this case falls through to the final null.
                    break;
                }

            default:
                break;
        }
        return null;
    }

    private static async Task<Page?> AppointmentPage(int appointmentId)
    {
        var appointment = await MobileUnity.Resolve<AppointmentRepository>().One(appointmentId);
        if (appointment == null)
            return null;
        // An appointment with no PatientId passes 0 here, through GetValueOrDefault.
        return new AppointmentTabbedView(appointmentId, appointment.PatientId.GetValueOrDefault(), true);
    }

    private static async Task<Page?> PatientPage(int patientId, NotificationRedirection destination)
    {
        PhysicianPatientRelation? relation = await MobileUnity.Resolve<PatientRepository>().One(patientId);
        // A relation without a Patient counts as a miss, just like no relation, which lets the
        // caller's refresh-and-retry step run.
        if (relation?.Patient == null) return null;
        Patient patient = relation.Patient!;
        return new PatientTabbedView(patientId, patient.LastName!, patient.FirstName!, destination);
    }
}

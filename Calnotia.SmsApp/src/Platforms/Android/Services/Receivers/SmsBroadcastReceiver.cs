/*
 * Two non-exported receivers turn the outcome of sending and delivering an SMS into short French
 * toasts. Each one reads the broadcast's ResultCode, casts it to int and compares it with Result
 * or SmsResultError values. A code that matches no case shows nothing.
 */
using AndroidApp = global::Android.App;
using AndroidOS = global::Android.OS;
using Android.App;
using Android.Content;
using Android.Telephony;
using Android.Util;
using Android.Widget;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using Calnotia.SmsApp.Platforms.Android.Helpers;
using Calnotia.SmsApp.Platforms.Android.Services;

namespace Calnotia.SmsApp.Platforms.Android.Services.Receivers
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class SmsSentBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Both sides are cast to int so that Result and SmsResultError values can share one
            // switch on the broadcast result code.
            switch ((int)ResultCode)
            {
                case (int)Result.Ok:
                    // The null-conditional Show skips the toast if MakeText returns null.
                    Toast.MakeText(context, "SMS envoye", ToastLength.Short)?.Show();
                    break;

                case (int)SmsResultError.GenericFailure:
                    Toast.MakeText(context, "Erreur generique", ToastLength.Short)?.Show();
                    break;

                case (int)SmsResultError.NoService:
                    Toast.MakeText(context, "Pas de service", ToastLength.Short)?.Show();
                    break;

                case (int)SmsResultError.NullPdu:
                    Toast.MakeText(context, "PDU null", ToastLength.Short)?.Show();
                    break;

                case (int)SmsResultError.RadioOff:
                    Toast.MakeText(context, "Radio eteinte", ToastLength.Short)?.Show();
                    break;
            }
        }
    }

    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class SmsDeliveredReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Only Ok and Canceled are handled here; any other delivery code falls through without
            // a toast.
            switch ((int)ResultCode)
            {
                case (int)Result.Ok:
                    Toast.MakeText(context, "SMS delivre", ToastLength.Short)?.Show();
                    break;

                case (int)Result.Canceled:
                    Toast.MakeText(context, "SMS non delivre", ToastLength.Short)?.Show();
                    break;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using Newtonsoft.Json;

namespace LannoTix.Core.Helpers
{
    public static class LogHelper
    {
        /// <summary>
        /// This is never changed here, so the crash report is always saved.
        /// </summary>
        private static bool _allwaysSaveReport = true;
        private const string ReportsToSendFileName = "errorsTemp.dat";
        public static readonly TimeSpan TimeOut = new TimeSpan(0, 0, 20);
        /// <summary>
        ///     Envoi le message d'erreur à l'Api si elle n'a pas déjà été envoyé. Sinon, il est ignoré.
        /// </summary>
        /// <param name="exception">l'exception à log</param>
        /// <param name="app">le projet "Agenda" ou "SMS"</param>
        public static async Task ReportErrorOrSave(Exception exception, string app, string user)
        {
            var appLocalInfo = MobileUnity.Resolve<IAppLocalInfo>();
            // Without app info the platform becomes a fixed text and the version stays null.
            var targetIdiom = appLocalInfo?.Platform ?? "Idiom not found";
            var version = appLocalInfo?.VersionName;


            // Each inner exception of an aggregate is reported on its own, and the aggregate
            // itself is never posted. The return skips the single inner-exception chain below.
            if (exception is AggregateException aggrEx)
            {
                foreach (var ex in aggrEx.InnerExceptions)
                    await ReportErrorOrSave(
                        new MobileExceptionReport(ex, $"MRK - {app} {targetIdiom} inner aggregate : ", version,
                            user), false);

                // The crash report is saved or cleared after all sends have been awaited, in both
                // branches.
                if (_allwaysSaveReport)
                    CrashReportService.SaveCrashReport(exception);
                else
                    CrashReportService.ClearCrashReport();
                return;
            }
                
            
            await ReportErrorOrSave(
                new MobileExceptionReport(exception, $"MRK - {app} " + targetIdiom, version, user), false);

            if (exception.InnerException != null)
            {
                // Tant que l'on a des exceptions interieures, on les envoi au serveur
                // soit au maximum 3 niveaux en plus de l'exception traitée au dessus
                // Cela évite d'arriver a 10 niveaux et que l'API plante... :(
                var innerException = exception.InnerException;
                // At most three inner levels are sent in addition to the top exception. The loop
                // stops early when the chain ends.
                for (var i = 0; i < 3; i++)
                {
                    if (innerException == null)
                        break;
                    await ReportErrorOrSave(
                        new MobileExceptionReport(innerException, $"MRK - {app} inner exception {i} {targetIdiom}", version,
                            user), false);
                    innerException = innerException.InnerException;
                }
            }

            if (_allwaysSaveReport)
                CrashReportService.SaveCrashReport(exception);
            else
                CrashReportService.ClearCrashReport();
        }

        /// <summary>
        ///     Message et exception avec type + version + smsUser ou resaUser
        /// </summary>
        public static Task ReportErrorOrSave(this Exception exception)
        {
            var user = UserSettings.GetUserName();
            // The leading space separates the app name from the "MRK -" prefix in the report type.
            var app = AppConfigMobile.IsSmsApp ? " SMS" : " Agenda";
            return ReportErrorOrSave(exception, app, user);
        }

        /// <summary>
        ///     On tente de renvoyer les exceptions journalisées
        /// </summary>
        public static async Task SendExceptions()
        {
            if (ReportsToSend == null || !ReportsToSend.Any()) return;
            // ToList takes a snapshot because each send rewrites the pending file; a report stays
            // in it until its post succeeds.
            foreach (var r in ReportsToSend.ToList()) await ReportErrorOrSave(r, true);
        }

        public static Task ReportErrorOrSave(string type, string message, bool force = false)
        {
            var e = new MobileExceptionReport
            {
                Message = message,
                Type = type
            };
            return ReportErrorOrSave(e, force);
        }

        /// <summary>
        ///     Envoi le message d'erreur à l'Api
        /// </summary>
        /// <param name="e">Erreur à logger</param>
        public static async Task ReportErrorOrSave(MobileExceptionReport e, bool force = false)
        {
            var format = $"{e.Message} {e.Type} {e.Version}";
            // The key is message, type and version, matching the one recorded by AddToOldLogs.
            // Force skips this check so stored reports can be sent again.
            if (!force && LastErrorMessages.Contains(format)) return;
            try
            {
                // The report is written to the pending file before posting, so it stays on the
                // device if the send never completes, and it is removed only after a successful
                // post (a failed post answers IsSuccess false, it doesn't throw).
                AddToTemp(e);
                var restService = new RestServiceBase();
                await restService.PostJson<object>(
                    AccessPoint.ApiName[ApiAccessPoint.Error], e);
                if (restService.IsSuccess)
                    RemoveFromTemp(e.Id);
            }
            catch (Exception)
            {
                // On journalise si l'envoi échoue
                AddToTemp(e);
            }
        }

        #region old log

        // Contient les derniers message d'erreurs envoyés (pour éviter de flood si une erreur arrive une seconde fois)
        private static List<string> _lastErrorMessages;
        private const string ErrorsFilePath = "errors.dat";

        /// <summary>
        /// The recorded message list is loaded from disk once, then kept in memory and appended to.
        /// </summary>
        private static List<string> LastErrorMessages => _lastErrorMessages ?? (_lastErrorMessages = LoadErrorMessages<List<string>>(ErrorsFilePath));

        /// <summary>
        ///     Désérialisation d'un fichier d'objet contenant les messages d'erreurs
        /// </summary>
        /// <typeparam name="T">Type d'objet attendu</typeparam>
        /// <param name="filePath">Chemin du fichier d'erreurs</param>
        private static T LoadErrorMessages<T>(string filePath) where T : new()
        {
            try
            {
                var file = MobileUnity.Resolve<IFileService>();
                if (file.FileExists(filePath) == false) return new T();
                var reads = file.ReadFileContent(filePath);
                // A missing file, empty content or any read or parse error all give an empty new T
                // instead of throwing.
                return string.IsNullOrEmpty(reads) ? new T() : JsonConvert.DeserializeObject<T>(reads);
            }
            catch (Exception)
            {
                return new T();
            }
        }

        /// <summary>
        ///     Ajout d'un messages d'erreurs à la liste locale
        /// </summary>
        private static bool AddToOldLogs(MobileExceptionReport e)
        {
            var format = $"{e.Message} {e.Type} {e.Version}";
            if (LastErrorMessages.Contains(format)) return false;

            LastErrorMessages.Add(format);

            // On sauvegarde la liste
            MobileUnity.Resolve<IFileService>().WriteOrCreate(ErrorsFilePath, JsonConvert.SerializeObject(LastErrorMessages));
            return true;
        }
        #endregion

        /// <summary>
        /// Every read loads the file again and returns a new list, so changes only last once they
        /// are written back with WriteOrCreate.
        /// </summary>
        private static List<MobileExceptionReport> ReportsToSend
            => LoadErrorMessages<List<MobileExceptionReport>>(ReportsToSendFileName);


        private static void RemoveFromTemp(int id)
        {
            var reports = ReportsToSend;
            var item = reports.FirstOrDefault(x => x.Id == id);
            if (item == null)
                return;
            reports.Remove(item);
            MobileUnity.Resolve<IFileService>().WriteOrCreate(ReportsToSendFileName, JsonConvert.SerializeObject(reports));
        }

        private static int AddToTemp(MobileExceptionReport e)
        {
            // A message key already recorded returns 0 and stores nothing, so a repeated error is
            // not queued a second time.
            if (!AddToOldLogs(e)) return 0;
            var reports = ReportsToSend;
            // Ids are the highest stored id plus one, so stored ids 1 and 4 give 5, and an empty
            // list starts at 1. Id 0 is never assigned to a stored report.
            var sid = reports.Any() ? reports.Max(x => x.Id) + 1 : 1;
            e.Id = sid;
            reports.Add(e);
            MobileUnity.Resolve<IFileService>().WriteOrCreate(ReportsToSendFileName, JsonConvert.SerializeObject(reports));
            return sid;
        }
    }
}

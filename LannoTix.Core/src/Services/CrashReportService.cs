/*
 * Saves one crash report as JSON in a fixed-name file through the resolved IFileService, so a
 * later launch can detect it, load it, show it as French text and delete it. The Exception
 * overload builds the report from app info, then hands it to the report overload.
 * CreateDiagnosticZip stages the formatted report and copies of the local data files in a temp
 * folder, zips that folder and removes it. Most methods catch their own exceptions and fall back
 * to null, false or doing nothing.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace LannoTix.Core.Services
{
    public static class CrashReportService
    {
        private const string CrashReportFileName = "lastCrash.dat";
        /// <summary>
        /// Serializes the write in SaveCrashReport and the read in LoadCrashReport within this
        /// process; the existence check and the deletion do not take it.
        /// </summary>
        private static readonly object Lock = new();

        public static void SaveCrashReport(MobileExceptionReport report)
        {
            try
            {
                // When resolution yields null, the report is dropped without error.
                var fileService = MobileUnity.Resolve<IFileService>();
                if (fileService == null)
                    return;

                // CrashDate is the local time of saving, and FormatReport later prints it as the
                // crash date.
                var json = JsonConvert.SerializeObject(new CrashReportData
                {
                    Report = report,
                    CrashDate = DateTime.Now
                });

                lock (Lock)
                {
                    fileService.WriteOrCreate(CrashReportFileName, json);
                }
            }
            catch (Exception)
            {
                // on ne bloque pas l'app si la sauvegarde du crash échoue
            }
        }

        public static void SaveCrashReport(Exception exception, string platform = null, string username = null)
        {
            // If appInfo is null or its properties throw, the catch leaves version null and
            // platform as passed, so a report is still saved.
            var appInfo = MobileUnity.Resolve<IAppLocalInfo>();

            string version = null;
            try
            {
                if (platform == null) platform = appInfo.Platform;
                version = appInfo.VersionName;
            }
            catch (Exception) {}

            SaveCrashReport(new MobileExceptionReport(exception, platform, version, username));
        }

        public static bool HasPendingCrashReport()
        {
            try
            {
                // A null service or any failure counts as no pending report.
                return MobileUnity.Resolve<IFileService>()?.FileExists(CrashReportFileName) ?? false;
            }
            catch
            {
                return false;
            }
        }

        public static CrashReportData LoadCrashReport()
        {
            try
            {
                var fileService = MobileUnity.Resolve<IFileService>();
                // Returns null when there is no service or file, when the content is empty, when
                // the JSON cannot be parsed or on any other exception, so callers need only a null
                // check.
                if (fileService == null || !fileService.FileExists(CrashReportFileName))
                    return null;

                string content;
                lock (Lock)
                {
                    content = fileService.ReadFileContent(CrashReportFileName);
                }

                if (string.IsNullOrEmpty(content))
                    return null;

                return JsonConvert.DeserializeObject<CrashReportData>(content);
            }
            catch
            {
                return null;
            }
        }

        public static void ClearCrashReport()
        {
            try
            {
                MobileUnity.Resolve<IFileService>()?.Delete(CrashReportFileName);
            }
            catch
            {
                // ignore
            }
        }

        public static string FormatReport(CrashReportData data)
        {
            // A missing wrapper or report yields a fixed placeholder instead of throwing; a null
            // username prints as "Non connecté".
            if (data?.Report == null)
                return "Aucun détail disponible.";

            var report = data.Report;
            return $"Date du crash : {data.CrashDate:dd/MM/yyyy HH:mm:ss}\n" +
                   $"Utilisateur : {report.Username ?? "Non connecté"}\n" +
                   $"Plateforme : {report.Platform}\n" +
                   $"Version : {report.Version}\n" +
                   $"Type : {report.Type}\n\n" +
                   $"Message :\n{report.Message}\n\n" +
                   $"StackTrace :\n{report.StackTrace}";
        }

        public static async Task<string> CreateDiagnosticZip(CrashReportData crashData)
        {
            var fileService = MobileUnity.Resolve<IFileService>();
            if (fileService == null)
                return null;

            // The folder name is stamped to the second, and the zip sits beside it with the same
            // name plus .zip, so two calls within the same second reuse both names.
            var tempDir = Path.Combine(Path.GetTempPath(), $"crash_diag_{DateTime.Now:yyyyMMdd_HHmmss}");
            var zipPath = tempDir + ".zip";

            try
            {
                Directory.CreateDirectory(tempDir);

                // 1. Rapport de crash
                var reportText = FormatReport(crashData);
                await File.WriteAllTextAsync(Path.Combine(tempDir, "rapport_crash.txt"), reportText);

                // 2. Copie des fichiers data locaux
                CopyLocalDataFiles(fileService, tempDir);

                // 3. Création du ZIP
                if (File.Exists(zipPath))
                    File.Delete(zipPath);
                // ZipFile.CreateFromDirectory throws if the target already exists, which is why an
                // older zip with the same name is deleted first.
                ZipFile.CreateFromDirectory(tempDir, zipPath);

                // The zip survives the finally block and stays in the temp folder for the caller.
                return zipPath;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The staging folder is removed whether zipping succeeded or not; cleanup errors
                // are ignored so they cannot replace the returned value.
                try
                {
                    if (Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);
                }
                catch { /* ignore */ }
            }
        }

        /// <summary>
        /// Copies each path from GetFiles into the flat staging folder by file name only, so if two
        /// sources share a name the last one copied is kept; a file that fails to copy is skipped
        /// and the rest continue.
        /// </summary>
        private static void CopyLocalDataFiles(IFileService fileService, string destinationDir)
        {
            try
            {
                var files = fileService.GetFiles();
                if (files == null || files.Length == 0)
                    return;

                foreach (var sourceFile in files)
                {
                    try
                    {
                        var destFile = Path.Combine(destinationDir, Path.GetFileName(sourceFile));
                        File.Copy(sourceFile, destFile, overwrite: true);
                    }
                    catch
                    {
                        // on continue avec les autres fichiers
                    }
                }
            }
            catch
            {
                // silencieux
            }
        }
    }

    /// <summary>
    /// This is the shape persisted as JSON in the crash file and returned by LoadCrashReport.
    /// </summary>
    public class CrashReportData
    {
        public MobileExceptionReport Report { get; set; }
        public DateTime CrashDate { get; set; }
    }
}

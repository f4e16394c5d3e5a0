using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using LannoTix.Core;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.ViewModels.Documents;
using LannoTix.Core.WebServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Networking;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;
using Xunit;

namespace WebServices.Tests
{
    /// <summary>
    /// The other clients (agenda, motives, assets, notes, notifications, documents, beneficiaries, prescribers,
    /// prescriptions, tutorials) against stubs/Backend, started as Server starts it but from the seed below.
    /// </summary>
    public class OtherClientsTests
    {
        /// <summary>
        /// Computed once, from the local date, when the class is first used; the week and note
        /// dates below are all derived from it.
        /// </summary>
        static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

        [Fact]
        public async Task A_week_type_is_assigned_around_a_bank_holiday_then_a_free_slot_is_created()
        {
            await using var app = await Start();
            var agenda = new AgendaWebService(Server.Rest());
            // Days from Tomorrow to the next Monday, kept in 0..6 by the +7 and % 7. If Tomorrow
            // is a Wednesday (3): (1 - 3 + 7) % 7 = 5, so the following Monday. If Tomorrow is a
            // Monday: (1 - 1 + 7) % 7 = 0, so Tomorrow itself. Either way monday is never today or
            // earlier.
            var monday = Tomorrow.AddDays(((int)DayOfWeek.Monday - (int)Tomorrow.DayOfWeek + 7) % 7);

            // As AssignWeekViewModel: the favourite week, the bank holidays as CheckBankHolidays lists them.
            var week = (await agenda.GetWeekTypes(null)).Single(x => x.IsFavorite);
            // The second week's Monday, in the dd-MM-yyyy form, marked as a holiday not to fill;
            // the expected list below has no slots on monday+7.
            var holiday = new AppointmentCheckDTO { DateFormat = monday.AddDays(7).ToString("dd-MM-yyyy"), DontAdd = true, Reason = CheckError.Holiday };
            // Fourteen days, monday to monday+13, so the week type is applied to two weeks.
            await agenda.AssignWeek(new AssignConfigurationModel { SelectedAgendaConfig = week.Id, StartDate = monday, EndDate = monday.AddDays(13), RecurrenceCheck = new[] { holiday } }, false);
            Assert.True(agenda.IsSuccess);
            // A Tuesday slot at 09:05 lasting 45 minutes, blocked, with empty motive and asset
            // lists.
            var slot = new NewSlotViewModel { Date = monday.AddDays(1), Time = new TimeSpan(9, 5, 0), Duration = 45, IsBlocked = true, Motives = new(), Assets = new() };
            await agenda.NewSlot(new NewSlotModel(slot), false);
            Assert.True(agenda.IsSuccess);

            // The date filter drops the seeded appointment of yesterday and keeps only this test's
            // slots, in time order so they can be checked by position.
            var slots = (await new AppointmentWebService(Server.Rest()).LastFrom(DateTime.Today)).Appointments.Where(x => x.StartDateTime >= monday).OrderBy(x => x.StartDateTime).ToList();
            // First week: Monday 09:00 and 09:30, the new Tuesday 09:05 slot, Wednesday 14:00;
            // second week: only Wednesday (monday+9) 14:00, since its Monday was the holiday.
            Assert.Equal(new[] { monday.AddHours(9), monday.AddHours(9.5), monday.AddDays(1).AddHours(9).AddMinutes(5), monday.AddDays(2).AddHours(14), monday.AddDays(9).AddHours(14) },
                slots.Select(x => x.StartDateTime));
            // slots[2] is the NewSlot one: its length comes from end minus start, 45 minutes.
            Assert.Equal((true, 45.0), (slots[2].IsBlocked, (slots[2].EndDateTime - slots[2].StartDateTime).TotalMinutes));
            // slots[3], the Wednesday 14:00 slot, comes from the week type and carries its at-home
            // flag, asset 1 and motive 1.
            Assert.Equal((true, 1, 1), (slots[3].IsAtHome, slots[3].Assets.Single().AssetId, slots[3].Motives.Single().MotiveId));
            // Assigning the week sets LastSet on that week type.
            Assert.NotNull((await agenda.GetWeekTypes(null)).Single(x => x.Id == week.Id).LastSet);
        }

        [Fact]
        public async Task Motives_and_assets_always_come_as_the_whole_list_of_the_office()
        {
            await using var app = await Start();
            var motives = new MotiveWebService(Server.Rest());

            var all = (await motives.Get()).ToList();
            // A second call given the newest date and the count still returns the list, the point
            // the test name makes.
            var again = await motives.Get(all.Max(x => x.LastModificationDate), all.Count);
            var assets = await new AssetWebService(Server.Rest()).Get();

            // Of the motives in the seed only the one titled Rééducation comes back.
            Assert.Equal(new[] { "Rééducation" }, all.Select(x => x.Title));
            Assert.Equal(1, all[0].AssetsInRelation.Single().AssetId);
            Assert.Equal(new[] { 1 }, again.Select(x => x.Id));
            Assert.Equal(new[] { "Salle 1" }, assets.Select(x => x.Name));
        }

        [Fact]
        public async Task Notes_sync_brings_a_new_note_an_edit_and_a_deletion_and_appointment_notes_are_their_description()
        {
            await using var app = await Start();
            var notes = new NoteWebService(Server.Rest());
            // default is DateTime.MinValue, so a full sync; only Dr Martin's notes 1 and 2 come,
            // not the one seeded with $D.
            var first = (await notes.LastFrom(default)).ToList();
            Assert.Equal(new[] { 1, 2 }, first.Select(x => x.Id));

            // As CreateOrUpdateNoteViewModel.Send: a new note, then an edit with its icons beside it.
            await notes.Create(new NoteApi { Title = "Stage", Message = "Formation lundi", Date = Tomorrow, IsVisibleInHome = true, SelectedColor = 3, SelectedIcons = new[] { 1, 4 } }, false);
            // first[1] is note 2, relying on the id order asserted just above.
            var edited = first[1];
            edited.Message = "Du 1er au 15 août";
            await notes.Update(new EditNoteApi { Note = edited, Icons = new[] { 2 } });
            // false names a note; the same call with true, further down, acts on an appointment's
            // description.
            await notes.Delete(1, false);
            // Syncing from the newest date of the first sync brings only what changed after it.
            var changes = (await notes.LastFrom(first.Max(x => x.LastModificationDate))).ToList();

            // The new note gets id 4, after the three seeded ones.
            Assert.Equal(new[] { 1, 2, 4 }, changes.Select(x => x.Id).Order());
            Assert.True(changes.Single(x => x.Id == 1).IsDeleted);
            // The update sent icons [2] and they come back as the single number 2.
            Assert.Equal(("Du 1er au 15 août", 2), (changes.Single(x => x.Id == 2).Message, changes.Single(x => x.Id == 2).Icons));
            var created = changes.Single(x => x.Id == 4);
            // PhysicianId was never set, so it comes from the signed-in user; icons {1, 4} come
            // back combined as 5.
            Assert.Equal((Server.Martin, (SlotColor?)3, 5), (created.PhysicianId, created.Color, created.Icons));

            var appointments = new AppointmentWebService(Server.Rest());
            // With IsAppointment, Note.Id 1 names appointment 1, and the message becomes its
            // Description.
            await notes.Update(new EditNoteApi { IsAppointment = true, Note = new NoteApi { Id = 1, Message = "Apporter les radios" } });
            Assert.Equal("Apporter les radios", (await appointments.LastFrom(DateTime.Today)).Appointments.Single(x => x.Id == 1).Description);
            // true deletes the appointment's description, which then reads null.
            await notes.Delete(1, true);
            Assert.Null((await appointments.LastFrom(DateTime.Today)).Appointments.Single(x => x.Id == 1).Description);
        }

        [Fact]
        public async Task Notifications_come_by_pages_then_are_marked_read()
        {
            // pageSize 2 splits Dr Martin's three notifications over at least two pages.
            await using var app = await Start(pageSize: 2);
            var service = new NotificationWebService(Server.Rest());

            // As NotificationRepository.Refresh: from the newest date of each page while ShouldRetry.
            async Task<List<List<NotificationModel>>> Sync(DateTime from)
            {
                var pages = new List<List<NotificationModel>>();
                NotificationApiResults page;
                do
                {
                    page = await service.LastFrom(from);
                    pages.Add(page.Notifications);
                    from = page.Notifications.Max(x => x.LastModificationDate);
                } while (page.ShouldRetry);
                return pages;
            }
            var first = await Sync(default);
            // Distinct removes ids that come on more than one page.
            Assert.Equal(new[] { 1, 2, 3 }, first.SelectMany(x => x).Select(x => x.Id).Distinct());
            // More than one page shows that paging and ShouldRetry were used.
            Assert.True(first.Count > 1);

            await service.MarkAllAsRead();
            // After MarkAllAsRead the three notifications change again, so a sync from the last
            // known date brings them back; DistinctBy keeps one of each.
            var read = (await Sync(first.Last().Max(x => x.LastModificationDate))).SelectMany(x => x).DistinctBy(x => x.Id).ToList();

            Assert.Equal(new[] { 1, 2, 3 }, read.Select(x => x.Id));
            Assert.All(read, x => Assert.True(x.IsRead && x.ReadingDate is not null));
        }

        [Fact]
        public async Task A_document_is_uploaded_listed_fetched_back_identical_renamed_and_deleted()
        {
            await using var app = await Start();
            // A unique name in the temp folder and 150,000 random bytes, so the comparison after
            // the download checks content byte for byte.
            var path = Path.Combine(Path.GetTempPath(), $"bilan-{Guid.NewGuid():N}.pdf");
            var bytes = RandomNumberGenerator.GetBytes(150_000);
            await File.WriteAllBytesAsync(path, bytes);
            var documents = new DocumentWebService(Server.Rest());

            // Upload reads LocalPath through the IFileService proxy, which is why Start registers
            // Files.
            var upload = new UploadFileViewModel(new UploadFile { Title = "Bilan", PatientId = 1, LocalPath = path, FileName = Path.GetFileName(path) });
            var info = await documents.Upload(upload);
            // The local copy is removed, so the file the download writes to the same path can only
            // come from the server.
            File.Delete(path);

            Assert.True(documents.IsSuccess);
            // A finished upload leaves Progress at 100 and the status Uploaded.
            Assert.Equal((100, UploadStatus.Uploaded), (upload.Progress, upload.UploadStatus));
            var listed = Assert.Single(await documents.LastFrom(default));
            Assert.Equal((info.Id, "Bilan", Path.GetFileName(path), "application/pdf", 150_000L, 1), (listed.Id, listed.Title, listed.FileName, listed.ContentType, listed.Size, listed.PatientId));
            // Fetched back as the documents pages of the SMS app download it.
            var downloads = new Calnotia.SmsApp.Platforms.Android.Services.DownloadService();
            // DownloadService of the SMS app fetches the file at FileUrl(info.Id) into path.
            Assert.True(await downloads.Download(info.Id, DocumentWebService.FileUrl(info.Id), path, listed.FileName));
            Assert.Equal(bytes, await File.ReadAllBytesAsync(path));
            // ProgressList holds one entry for this download, with all 150,000 bytes counted.
            Assert.Equal((DownloadStatus.Successful, 150_000L), (downloads.ProgressList().Single().DownloadStatus, downloads.ProgressList().Single().ByteDownloaded));
            File.Delete(path);

            listed.Title = "Bilan initial";
            await documents.Update(listed);
            // From the date before the rename only the renamed document comes.
            Assert.Equal("Bilan initial", Assert.Single(await documents.LastFrom(listed.LastModificationDate)).Title);
            Assert.True(await documents.Delete(new[] { info.Id }));
            // After Delete returns true, the same sync brings the document flagged IsDeleted.
            Assert.True(Assert.Single(await documents.LastFrom(listed.LastModificationDate)).IsDeleted);
        }

        [Fact]
        public async Task A_card_creates_a_patient_or_is_linked_to_one_then_unlinked()
        {
            await using var app = await Start();
            var beneficiaries = new BeneficiaryWebService(Server.Rest());

            // As ReadVitaleViewModel.CreateNewPatient (id 0: a new patient) and DissociatePatient.
            var created = await beneficiaries.CreateOrUpdate(new BeneficiaryApiModel { Patient = new Patient { LastName = "FAURE", FirstName = "Léa" }, Nir = "2850575123456", CleNir = "12", RangNaissance = 1 });
            // PatientId 2 links the card to the seeded patient PETIT Louis.
            await beneficiaries.CreateOrUpdate(new BeneficiaryApiModel { PatientId = 2, Patient = new Patient { LastName = "PETIT", FirstName = "Louis" }, Nir = "1790275123456", CleNir = "34", RangNaissance = 1 });
            // ToDictionary keyed by PatientId throws if a patient had two relations.
            var linked = (await new PatientWebService(Server.Rest()).LastRelations(default)).ToDictionary(x => x.PatientId, x => x.Patient);
            await beneficiaries.Remove(2);
            // The sync from today after Remove shows patient 2 without a NIR.
            var unlinked = (await new PatientWebService(Server.Rest()).LastRelations(DateTime.Today)).Single(x => x.PatientId == 2).Patient;

            Assert.True(beneficiaries.IsSuccess);
            Assert.Equal(("FAURE", "2850575123456", 1), (linked[created.Id].LastName, linked[created.Id].Nir, linked[created.Id].RangNaissance));
            Assert.Equal("1790275123456", linked[2].Nir);
            Assert.Null(unlinked.Nir);
        }

        [Fact]
        public async Task Prescribers_and_prescriptions_sync_a_new_prescription_with_its_new_prescriber_an_edit_and_a_deletion()
        {
            await using var app = await Start();
            var prescribers = new PrescriberWebService(Server.Rest());
            var prescriptions = new PrescriptionWebService(Server.Rest());
            // From default only prescriber 1 comes. Prescriber 2 shows up in the later sync as
            // deleted, its seeded change time being after prescriber 1's, the date that sync
            // starts from.
            var first = Assert.Single(await prescribers.LastFrom(default));
            Assert.Equal(1, Assert.Single(await prescriptions.LastFrom(default)).PrescriberId);

            // As PrescriptionEditViewModel: a new prescription and its new prescriber; as PrescriberEditViewModel: an edit.
            await prescriptions.Edit(new PrescriptionModel { Prescription = new Prescription { Title = "Lombalgie", PatientId = 2 }, IsNewPrescriber = true, Prescriber = new Prescriber { LastName = "DUPONT" }, PrescriptionVersion = PrescriptionVersion.V1 });
            first.City = "Lyon";
            await prescribers.Update(first);
            var changed = (await prescribers.LastFrom(first.LastModificationDate)).ToDictionary(x => x.Id);
            var prescription = (await prescriptions.LastFrom(first.LastModificationDate)).Single(x => x.Id == 2);

            // The dictionary holds the edit of 1, the deletion of 2 and the new 3.
            Assert.Equal(("Lyon", true, "DUPONT"), (changed[1].City, changed[2].IsDeleted, changed[3].LastName));
            Assert.Equal(("Lombalgie", 2, 3), (prescription.Title, prescription.PatientId, prescription.PrescriberId));
        }

        [Fact]
        public async Task Tutorials_come_as_one_tree_the_video_list_flattens()
        {
            await using var app = await Start();

            var root = await new TutorialsWebService(Server.Rest()).All();

            // FlatenTree(0) gives the root at level 0 and its children at level 1, Rappels SMS
            // before Agenda, the reverse of their order in the seed.
            Assert.Equal(new[] { ("Tutoriels", 0), ("Rappels SMS", 1), ("Agenda", 1) }, root.FlatenTree(0).Select(x => (x.Title, x.Level)));
        }

        /// <summary>The device's files as far as the upload reads them: the file at its full path.</summary>
        internal class Files : Server.NoFiles
        {
            /// <summary>
            /// Only OpenAsync is handled, opening the path given as its second argument for
            /// reading; every other call goes to NoFiles.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == "OpenAsync" ? Task.FromResult<Stream>(File.OpenRead((string)args[1])) : base.Invoke(method, args);
        }

        /// <summary>
        /// Only IsConnected is given a real value; Current stays null.
        /// </summary>
        sealed class Online : IConnectivityService
        {
            public IConnectivity Current => null;
            public bool IsConnected => true;
        }

        /// <summary>stubs/Backend from Seed on the port Server chose (APP_URL), signed in as Dr Martin.</summary>
        sealed class Running : IAsyncDisposable
        {
            public WebApplication App;
            public string Dir;

            /// <summary>
            /// The host is stopped and disposed before the directory, with its seed and store, is
            /// deleted recursively.
            /// </summary>
            public async ValueTask DisposeAsync()
            {
                await App.StopAsync();
                await App.DisposeAsync();
                Directory.Delete(Dir, true);
            }
        }

        /// <summary>
        /// The default page size of 500 keeps every sync but the notifications one to a single
        /// page.
        /// </summary>
        static async Task<Running> Start(int pageSize = 500)
        {
            // The first use of Server runs its static constructor, which fixes the port in APP_URL
            // and registers the date and file services.
            Server.Rest(); // Server's setup: APP_URL and the services the clients resolve.
            // As in the app's tests: view models run their main-thread work inline, online, on the device's files.
            App.IsTesting = true;
            // Registered after Server's setup: the network is reported up, and Files adds
            // OpenAsync to NoFiles for uploads.
            MobileUnity.RegisterInstance<IConnectivityService>(new Online());
            MobileUnity.RegisterInstance(DispatchProxy.Create<IFileService, Files>());
            var dir = Directory.CreateTempSubdirectory("webservices-other-").FullName;
            // Puts the two physician ids where the seed has $M and $D.
            File.WriteAllText(Path.Combine(dir, "seed.json"), Seed.Replace("$M", Server.Martin).Replace("$D", Server.Durand));
            // The backend listens at the client's own base address, its trailing slash removed.
            var app = Backend.Program.Create(new[] { "--urls", AppConfigMobile.BaseUrl.TrimEnd('/'), "--seed", Path.Combine(dir, "seed.json"), "--data", Path.Combine(dir, "store"), "--page-size", pageSize.ToString() });
            await app.StartAsync();
            // A user name never used before, so no token of an earlier test is reused before
            // SignIn.
            UserSettings.Initialize(Guid.NewGuid().ToString("N"));
            await Server.SignIn();
            return new Running { App = app, Dir = dir };
        }

        // $M is Dr Martin, $D Dr Durand, both of office 1. Rows changed one second apart ("lmd") sync in that order.
        const string Seed = """
        {
          "users": [
            { "a": "$M", "b": "MARTIN Anne", "i": "MARTIN", "j": "Anne", "login": "amartin", "password": "kine-2024" },
            { "a": "$D", "b": "DURAND Paul", "i": "DURAND", "j": "Paul", "login": "pdurand", "password": "kine-2024" }
          ],
          "offices": [ { "a": 1, "b": "Cabinet des Lilas" }, { "a": 2, "b": "Cabinet du Port" } ],
          "officeRelations": [ { "a": "$M", "b": 1, "d": false }, { "a": "$D", "b": 1, "d": false } ],
          "patients": [ { "i": 1, "n": "BERNARD", "f": "Julie" }, { "i": 2, "n": "PETIT", "f": "Louis" } ],
          "relations": [ { "id": 1, "phid": "$M", "paid": 1 }, { "id": 2, "phid": "$M", "paid": 2 } ],
          "appointments": [ { "i": 1, "s": "BERNARD Julie", "sa": 2, "st": "@-1 09:00", "et": "@-1 09:30", "phid": "$M", "paid": 1 } ],
          "motives": [
            { "a": 1, "b": 1, "c": "Rééducation", "e": [ { "a": 1, "b": 1, "c": false } ] },
            { "a": 2, "b": 1, "c": "Ancien motif", "id": true }, { "a": 3, "b": 2, "c": "Motif du port" }
          ],
          "assets": [ { "a": 1, "b": 1, "c": "Salle 1" }, { "a": 2, "b": 1, "c": "Salle fermée", "id": true }, { "a": 3, "b": 2, "c": "Salle du port" } ],
          "agendaConfigs": [
            { "a": 1, "b": "Semaine courte", "_phid": "$M", "_slots": [ { "day": 2, "start": "08:00" } ] },
            { "a": 2, "b": "Semaine standard", "d": true, "_phid": "$M",
              "_slots": [ { "day": 1, "start": "09:00" }, { "day": 1, "start": "09:30" }, { "day": 3, "start": "14:00", "duration": 45, "ih": true, "motives": [ 1 ], "assets": [ 1 ] } ] }
          ],
          "notes": [
            { "i": 1, "phid": "$M", "t": "Matériel", "m": "Commander des bandes", "d": "@+1", "lmd": "@-1 08:00" },
            { "i": 2, "phid": "$M", "t": "Congés", "m": "Août", "d": "@+2", "lmd": "@-1 08:01" },
            { "i": 3, "phid": "$D", "t": "Réunion", "m": "Cabinet", "d": "@+1", "lmd": "@-1 08:00" }
          ],
          "notifications": [
            { "i": 1, "phid": "$M", "t": "Nouveau rendez-vous", "nt": 0, "au": 1, "r": false, "lmd": "@-1 08:00" },
            { "i": 2, "phid": "$M", "t": "Rendez-vous annulé", "nt": 3, "au": 1, "r": false, "lmd": "@-1 08:01" },
            { "i": 3, "phid": "$M", "t": "Nouveau rendez-vous", "nt": 0, "au": 1, "r": false, "lmd": "@-1 08:02" },
            { "i": 4, "phid": "$D", "t": "Nouveau rendez-vous", "nt": 0, "au": 1, "r": false, "lmd": "@-1 08:03" }
          ],
          "prescribers": [
            { "a": 1, "b": "LAMBERT", "c": "Marc", "phid": "$M", "lmd": "@-1 08:00" },
            { "a": 2, "b": "ANCIEN", "phid": "$M", "id": true, "lmd": "@-1 09:00" }
          ],
          "prescriptions": [ { "a": 1, "c": "Entorse", "phid": "$M", "paid": 1, "psid": 1, "lmd": "@-1 08:00" } ],
          "tutorials": {
            "a": { "a": 1, "b": "Tutoriels", "c": 0 }, "b": null,
            "c": [ { "a": { "a": 2, "b": "Agenda", "c": 2, "d": 1 }, "b": null, "c": [] }, { "a": { "a": 3, "b": "Rappels SMS", "c": 1, "d": 1 }, "b": null, "c": [] } ]
          }
        }
        """;
    }
}

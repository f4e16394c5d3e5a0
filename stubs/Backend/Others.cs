// Stands in for the backend's notes, notifications, documents, motives, assets, prescribers, prescriptions and bridge
// routes, which can't be had here.
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class Api
    {
        void MapOthers(WebApplication app)
        {
            app.MapGet("/api/Note", (HttpContext c) => Synced(c, "notes"));
            app.MapPost("/api/Note", H(CreateNote));
            app.MapPut("/api/Note", H(UpdateNote));
            app.MapDelete("/api/Note", DeleteNote);
            app.MapGet("/api/Notification", (HttpContext c) =>
            {
                if (QDate(c) is not DateTime from) return Err(400, "Date invalide");
                var scope = Scope(c);
                return J(Page(Since("notifications", from, n => scope.Contains(n.S("phid"))), from, Store.Out));
            });
            app.MapPut("/api/Notification/MarkAllAsRead", (HttpContext c) =>
            {
                foreach (var n in db.Rows("notifications").Where(n => n.S("phid") == Uid(c) && !n.B("r")))
                {
                    n["r"] = true;
                    n["rd"] = Store.F(Store.Now);
                    Store.Stamp(n, Uid(c));
                }
                return J(new JsonObject());
            });
            app.MapGet("/api/Document", (HttpContext c) => Synced(c, "documents"));
            app.MapPost("/api/Document", H(Upload));
            app.MapPut("/api/Document", H(UpdateDocument));
            app.MapDelete("/api/Document", DeleteDocuments);
            app.MapGet("/api/Document/File", DocumentFile);
            app.MapGet("/api/Motive", (HttpContext c) => OfficeList(c, "motives", "e"));
            app.MapGet("/api/Asset", (HttpContext c) => OfficeList(c, "assets", null));
            app.MapGet("/api/Prescriber", (HttpContext c) => Synced(c, "prescribers"));
            app.MapPut("/api/Prescriber", H(UpdatePrescriber));
            app.MapGet("/api/Prescription", (HttpContext c) => Synced(c, "prescriptions"));
            app.MapPut("/api/Prescription", H(EditPrescription));
            app.MapPost("/api/Bridge", H(BridgeUpload));
        }

        /// <summary>Incremental list (lmd, + the office's rows with isOffice) of a per-physician table.</summary>
        IResult Synced(HttpContext c, string table)
        {
            if (QDate(c) is not DateTime from) return Err(400, "Date invalide");
            var scope = Scope(c);
            var key = table == "documents" ? "j" : "phid";
            return J(new JsonArray(Since(table, from, r => scope.Contains(r.S(key))).Select(x => (JsonNode)Store.Out(x)).ToArray()));
        }

        /// <summary>Always the full current list of the user's offices (the clients replace their table with it).</summary>
        IResult OfficeList(HttpContext c, string table, string arrayKey)
        {
            var offices = OfficesOf(Uid(c)).ToHashSet();
            var rows = db.Rows(table).Where(r => offices.Contains(r.I("b")) && !r.B("id")).Select(Store.Out).ToList();
            if (arrayKey is not null)
                foreach (var r in rows) r[arrayKey] ??= new JsonArray();
            return J(new JsonArray(rows.ToArray()));
        }

        static readonly Dictionary<int, string> Titles = new()
        {
            [0] = "Nouveau rendez-vous", [1] = "Nouveau rendez-vous à confirmer", [3] = "Rendez-vous annulé", [4] = "Rendez-vous non confirmé",
            [5] = "Nouveau patient", [8] = "Rendez-vous confirmé", [10] = "Message", [12] = "Rendez-vous déplacé", [22] = "Nouveau document patient",
            [23] = "Nouveau document", [25] = "Document supprimé", [28] = "Récapitulatif envoyé", [29] = "Rendez-vous supprimé",
            [32] = "Rendez-vous réinitialisé", [38] = "Patient en salle d'attente", [39] = "Patient présent", [40] = "Patient absent",
        };

        /// <summary>Notification (NotificationType) of the user's own action: author Physician (0).</summary>
        void Notify(string phid, int type, JsonObject appointment, string uid, DateTime? previous = null, JsonObject patient = null, string message = null)
        {
            var st = appointment?.D("st");
            message ??= appointment is not null ? $"{appointment.S("s")} le {st:dd/MM/yyyy} à {st:HH:mm}" : patient is not null ? PatientName(patient) : "";
            var n = new JsonObject
            {
                ["i"] = db.NextId("notifications"), ["phid"] = phid, ["paid"] = appointment?.NI("paid") ?? patient?.I("i"), ["aid"] = appointment?.I("i"),
                ["t"] = Titles.GetValueOrDefault(type, ""), ["m"] = message, ["d"] = previous is DateTime p ? $"Ancienne date : {p:dd/MM/yyyy HH:mm}" : null,
                ["r"] = false, ["c"] = Store.F(Store.Now), ["a"] = appointment?.S("st"), ["p"] = previous is DateTime pd ? Store.F(pd) : null,
                ["nt"] = type, ["au"] = 0, ["id"] = false,
            };
            Store.Stamp(n, uid);
            db.T("notifications").Add(n);
        }

        // ---------- notes ----------

        /// <summary>NoteApi; "sc" (chosen colour) is stored as "u", the "sic" flags OR-ed into "ic".</summary>
        async Task<IResult> CreateNote(HttpContext c)
        {
            var b = await Body(c);
            if (b is null) return Err(400, "Requête invalide");
            var phid = QB(c, "isOffice") && !string.IsNullOrEmpty(b.S("phid")) ? Physician(c, b.S("phid")) : Uid(c);
            if (phid is null) return Err(403, "Praticien inconnu");
            var note = Store.Clean(b);
            note["i"] = db.NextId("notes");
            note["phid"] = phid;
            note["u"] = b.NI("sc") ?? b.NI("u");
            note["ic"] = b["sic"] is JsonArray icons ? Flags(icons) : b.I("ic");
            note.Remove("sc");
            note.Remove("sic");
            note["c"] = Store.F(Store.Now);
            note["id"] = false;
            Store.Stamp(note, Uid(c));
            db.T("notes").Add(note);
            return J(new JsonObject());
        }

        /// <summary>EditNoteApi: with "a" the note is the description of appointment n.i.</summary>
        async Task<IResult> UpdateNote(HttpContext c)
        {
            var m = await Body(c);
            if (m?["n"] is not JsonObject sent) return Err(400, "Note manquante");
            if (m.B("a"))
            {
                var (a, error) = Visible(c, sent.I("i"));
                if (error is not null) return error;
                a["d"] = sent.S("m");
                Touch(a, Uid(c));
                return J(new JsonObject());
            }
            var note = db.Find("notes", sent.I("i"));
            if (note is null || note.B("id")) return Err(404, "Note introuvable");
            if (!Colleagues(Uid(c)).Contains(note.S("phid"))) return Err(403, "Note d'un autre cabinet");
            foreach (var key in new[] { "t", "m", "d", "paid", "iva", "ivh" })
                note[key] = sent[key]?.DeepClone();
            note["u"] = sent.NI("sc") ?? sent.NI("u");
            note["ic"] = m["i"] is JsonArray icons ? Flags(icons) : sent.I("ic");
            Store.Stamp(note, Uid(c));
            return J(new JsonObject());
        }

        IResult DeleteNote(HttpContext c)
        {
            var id = int.TryParse(Q(c, "id"), out var i) ? i : 0;
            if (QB(c, "isAppointment"))
            {
                var (a, error) = Visible(c, id);
                if (error is not null) return error;
                a["d"] = null;
                Touch(a, Uid(c));
                return J(new JsonObject());
            }
            var note = db.Find("notes", id);
            if (note is null || note.B("id")) return Err(404, "Note introuvable");
            if (!Colleagues(Uid(c)).Contains(note.S("phid"))) return Err(403, "Note d'un autre cabinet");
            note["id"] = true;
            Store.Stamp(note, Uid(c));
            return J(new JsonObject());
        }

        // ---------- documents ----------

        static int FileType(string name) => Path.GetExtension(name ?? "").TrimStart('.').ToLowerInvariant() switch
        {
            "zip" or "rar" or "7z" or "gz" or "tar" => 1,
            "mp3" or "wav" or "ogg" or "m4a" or "aac" => 2,
            "ics" => 3,
            "json" or "xml" or "html" or "js" or "cs" => 4,
            "xls" or "xlsx" or "csv" or "ods" => 5,
            "jpg" or "jpeg" or "png" or "gif" or "bmp" or "heic" or "webp" => 6,
            "ppt" or "pptx" or "odp" => 7,
            "pdf" => 8,
            "txt" or "rtf" or "md" => 9,
            "mp4" or "mov" or "avi" or "mkv" or "3gp" => 10,
            "doc" or "docx" or "odt" => 11,
            _ => 0,
        };

        /// <summary>The multipart body of WebApiHelper.BuildMultipartFileRequestContent: "data" (JSON) and "files".</summary>
        static async Task<(JsonObject data, IFormFile file)> ReadUpload(HttpContext c)
        {
            if (!c.Request.HasFormContentType) return (null, null);
            var form = await c.Request.ReadFormAsync();
            JsonObject data = null;
            if (form.Files.GetFile("data") is IFormFile part)
            {
                using var stream = part.OpenReadStream();
                data = await JsonNode.ParseAsync(stream) as JsonObject;
            }
            else if (!string.IsNullOrEmpty(form["data"]))
                data = JsonNode.Parse(form["data"].ToString()) as JsonObject;
            return (data ?? new JsonObject(), form.Files.GetFile("files"));
        }

        async Task<IResult> Upload(HttpContext c)
        {
            var (data, file) = await ReadUpload(c);
            if (file is null) return Err(400, "Fichier manquant");
            var uid = Uid(c);
            var doc = new JsonObject { ["a"] = db.NextId("documents"), ["b"] = Store.F(Store.Now) };
            doc["c"] = file.FileName;
            doc["d"] = string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType;
            doc["e"] = file.Length;
            doc["f"] = FileType(file.FileName);
            doc["m"] = 0;
            foreach (var key in new[] { "g", "h", "i", "k", "l", "n", "p" })
                doc[key] = data[key]?.DeepClone();
            doc["j"] = uid;
            doc["o"] = Store.F(Store.Now);
            doc["id"] = false;
            using (var target = File.Create(Path.Combine(db.FilesDir, doc.I("a").ToString())))
                await file.CopyToAsync(target);
            Store.Stamp(doc, uid);
            db.T("documents").Add(doc);
            Notify(uid, doc.NI("k") is null ? 23 : 22, null, uid, patient: db.Find("patients", doc.I("k")), message: file.FileName);
            return J(new JsonObject { ["a"] = doc.I("a") });
        }

        (JsonObject, IResult) VisibleDocument(HttpContext c, int id)
        {
            var doc = db.Find("documents", id);
            if (doc is null || doc.B("id")) return (null, Err(404, "Document introuvable"));
            return Colleagues(Uid(c)).Contains(doc.S("j")) ? (doc, null) : (null, Err(403, "Document d'un autre cabinet"));
        }

        async Task<IResult> UpdateDocument(HttpContext c)
        {
            var b = await Body(c);
            var (doc, error) = VisibleDocument(c, b?.I("a") ?? 0);
            if (error is not null) return error;
            foreach (var key in new[] { "g", "h", "n", "i" })
                doc[key] = b[key]?.DeepClone();
            Store.Stamp(doc, Uid(c));
            return J(new JsonObject());
        }

        IResult DeleteDocuments(HttpContext c)
        {
            var ids = (Q(c, "ids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => int.TryParse(x, out var i) ? i : 0).ToList();
            var docs = new List<JsonObject>();
            foreach (var id in ids)
            {
                var (doc, error) = VisibleDocument(c, id);
                if (error is not null) return error;
                docs.Add(doc);
            }
            if (docs.Count == 0) return Err(400, "Aucun document");
            foreach (var doc in docs)
            {
                doc["id"] = true;
                Store.Stamp(doc, Uid(c));
                File.Delete(Path.Combine(db.FilesDir, doc.I("a").ToString()));
                Notify(Uid(c), 25, null, Uid(c), message: doc.S("c"));
            }
            return J(new JsonObject());
        }

        IResult DocumentFile(HttpContext c)
        {
            var (doc, error) = VisibleDocument(c, int.TryParse(Q(c, "id"), out var id) ? id : 0);
            if (error is not null) return error;
            var path = Path.Combine(db.FilesDir, doc.I("a").ToString());
            return File.Exists(path) ? Results.File(path, doc.S("d"), doc.S("c")) : Err(404, "Fichier introuvable");
        }

        async Task<IResult> BridgeUpload(HttpContext c)
        {
            var (data, file) = await ReadUpload(c);
            if (file is null) return Err(400, "Fichier manquant");
            var row = new JsonObject
            {
                ["a"] = db.NextId("bridgeFiles"), ["name"] = file.FileName, ["size"] = file.Length, ["total"] = data.I("a"), ["current"] = data.I("b"),
                ["source"] = data.I("c"), ["date"] = Store.F(Store.Now), ["_u"] = Uid(c),
            };
            using (var target = File.Create(Path.Combine(db.FilesDir, "bridge-" + row.I("a"))))
                await file.CopyToAsync(target);
            db.T("bridgeFiles").Add(row);
            return J(new JsonObject { ["a"] = row.I("a") });
        }

        // ---------- prescribers and prescriptions ----------

        /// <summary>Creates (id 0) or updates a row of the caller's office from a sent model; null when the id is unknown.</summary>
        JsonObject SaveRow(string table, JsonObject sent, string phid, string uid, string creationKey)
        {
            var row = sent.I("a") > 0 ? db.Find(table, sent.I("a")) : null;
            if (sent.I("a") > 0 && (row is null || !Colleagues(uid).Contains(row.S("phid")))) return null;
            if (row is null)
            {
                row = new JsonObject { ["a"] = db.NextId(table), [creationKey] = Store.F(Store.Now), ["id"] = false, ["phid"] = phid };
                db.T(table).Add(row);
            }
            foreach (var (key, value) in Store.Clean(sent).Where(x => x.Key is not ("a" or "id" or "lmd" or "mb" or "phid") && x.Key != creationKey))
                row[key] = value?.DeepClone();
            Store.Stamp(row, uid);
            return row;
        }

        async Task<IResult> UpdatePrescriber(HttpContext c)
        {
            var b = await Body(c);
            if (b is null) return Err(400, "Requête invalide");
            return SaveRow("prescribers", b, Uid(c), Uid(c), "l") is null ? Err(404, "Prescripteur introuvable") : J(new JsonObject());
        }

        /// <summary>PrescriptionModel: a Prescription, b IsNewPrescriber, c Prescriber, d PrescriberId, e AppointmentId.</summary>
        async Task<IResult> EditPrescription(HttpContext c)
        {
            var m = await Body(c);
            if (m?["a"] is not JsonObject sent) return Err(400, "Ordonnance manquante");
            var uid = Uid(c);
            var phid = QB(c, "isOffice") && !string.IsNullOrEmpty(sent.S("phid")) ? Physician(c, sent.S("phid")) : uid;
            if (phid is null) return Err(403, "Praticien inconnu");
            var prescriber = m.B("b") && m["c"] is JsonObject ps ? SaveRow("prescribers", ps, phid, uid, "l") : null;
            var prescription = SaveRow("prescriptions", sent, phid, uid, "b");
            if (prescription is null) return Err(404, "Ordonnance introuvable");
            if (prescriber is not null) prescription["psid"] = prescriber.I("a");
            else if (m.I("d") > 0) prescription["psid"] = m.I("d");
            if (m.I("e") > 0)
            {
                var (a, error) = Visible(c, m.I("e"));
                if (error is not null) return error;
                LinkPrescriptions(a, a.A("p").Select(x => x.I("c")).Append(prescription.I("a")), null, null, 0, uid);
                Store.Stamp(a, uid);
            }
            return J(new JsonObject());
        }

        /// <summary>Replaces the appointment's prescriptions ("p", AppointmentPrescription) with these ids, plus a new one if sent.</summary>
        void LinkPrescriptions(JsonObject a, IEnumerable<int> ids, JsonObject newPrescription, JsonObject newPrescriber, int prescriberId, string uid)
        {
            var list = ids.Where(x => x > 0).ToList();
            if (newPrescription is not null)
            {
                var prescriber = newPrescriber is not null ? SaveRow("prescribers", newPrescriber, a.S("phid"), uid, "l") : null;
                newPrescription["a"] = 0;
                var created = SaveRow("prescriptions", newPrescription, a.S("phid"), uid, "b");
                created["psid"] = prescriber?.I("a") ?? prescriberId;
                if (a.NI("paid") is int paid) created["paid"] = paid;
                list.Add(created.I("a"));
            }
            var links = new JsonArray();
            foreach (var id in list.Distinct())
            {
                var prescription = db.Find("prescriptions", id);
                if (prescription is null) continue;
                var count = db.Rows("appointments").Count(x => x != a && !x.B("id") && x.A("p").Any(l => l.I("c") == id)) + 1;
                links.Add(new JsonObject { ["a"] = Store.F(Store.Now), ["b"] = a.I("i"), ["c"] = id, ["d"] = count });
                prescription["h"] = count;
                prescription["g"] = a.S("st");
                Store.Stamp(prescription, uid);
            }
            a["p"] = links;
            a["pc"] = links.Count;
        }
    }
}

// Stands in for the backend's patient, patients-SMS and beneficiary routes, which can't be had here.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class Api
    {
        void MapPatients(WebApplication app)
        {
            app.MapGet("/api/Patient/Relations", LastRelations);
            app.MapGet("/api/Patient/OfficeRelations", OfficeRelations);
            app.MapPost("/api/Patient", H(c => SavePatient(c, true)));
            app.MapPut("/api/Patient", H(c => SavePatient(c, false)));
            app.MapPost("/api/Patient/Bulk", H(c => Bulk(c, true)));
            app.MapPut("/api/Patient/Bulk", H(c => Bulk(c, false)));
            app.MapPost("/api/Patient/Summary", H(MailSummary));
            app.MapGet("/api/PatientsSms/Summary", (HttpContext c) =>
            {
                var (patients, error) = SmsPatients(c);
                return error ?? J(new JsonObject { ["a"] = patients.Count, ["b"] = patients.Count(p => p.A("pn").Any(IsMobile)) });
            });
            app.MapGet("/api/PatientsSms", (HttpContext c) =>
            {
                var (patients, error) = SmsPatients(c);
                return error ?? J(new JsonArray(patients.Select(p => (JsonNode)new JsonObject { ["a"] = PatientOut(p)["pn"].DeepClone() }).ToArray()));
            });
            app.MapPost("/api/Beneficiary", H(Beneficiary));
            app.MapDelete("/api/Beneficiary", (HttpContext c) =>
            {
                var p = db.Find("patients", int.TryParse(Q(c, "patientId"), out var id) ? id : 0);
                if (p is null || p.B("id")) return Err(404, "Patient introuvable");
                if (!Related(p, Colleagues(Uid(c)))) return Err(403, "Patient d'un autre cabinet");
                p["nir"] = null;
                p["rn"] = 0;
                p.Remove("_cnir");
                Store.Stamp(p, Uid(c));
                return J(new JsonObject());
            });
        }

        public static int Int(JsonNode x)
        {
            if (x is not JsonValue v) return 0;
            if (v.TryGetValue<int>(out var i)) return i;
            return v.TryGetValue<string>(out var s) && int.TryParse(s, out i) ? i : 0;
        }

        static int Flags(JsonArray values) => values.Aggregate(0, (acc, x) => acc | Int(x));

        JsonObject PatientOut(JsonObject p)
        {
            if (p is null) return null;
            var o = Store.Out(p);
            o["pn"] ??= new JsonArray();
            return o;
        }

        bool Related(JsonObject patient, ICollection<string> physicians) =>
            db.Rows("relations").Any(r => r.I("paid") == patient.I("i") && physicians.Contains(r.S("phid")) && !r.B("_deleted"));

        /// <summary>The physician-patient relation (created when missing), stamped: callers change it.</summary>
        JsonObject Relation(string phid, int patientId, string uid)
        {
            var r = db.Rows("relations").FirstOrDefault(x => x.S("phid") == phid && x.I("paid") == patientId);
            if (r is null)
            {
                r = new JsonObject
                {
                    ["id"] = db.NextId("relations"), ["phid"] = phid, ["paid"] = patientId, ["ar"] = Store.F(Store.Now),
                    ["rcd"] = Store.F(Store.Now), ["la"] = Store.F(Store.Now), ["s"] = true, ["qf"] = new JsonArray(),
                };
                db.T("relations").Add(r);
            }
            r.Remove("_deleted");
            Store.Stamp(r, uid);
            return r;
        }

        /// <summary>A new patient from wire fields (Patient keys), with one phone, related to the physician.</summary>
        JsonObject NewPatient(string phid, JsonObject fields, JsonObject phone, JsonArray icons, string uid)
        {
            var p = Store.Clean(fields);
            foreach (var key in p.Where(x => x.Value is null).Select(x => x.Key).ToList()) p.Remove(key);
            foreach (var key in new[] { "lmd", "mb", "pn" }) p.Remove(key);
            p["i"] = db.NextId("patients");
            p["id"] = false;
            p["g"] ??= Guid.NewGuid().ToString();
            p["pn"] = new JsonArray();
            Store.Stamp(p, uid);
            db.T("patients").Add(p);
            if (!string.IsNullOrEmpty(phone?.S("p")))
                SetPhones(p, new JsonArray(phone.DeepClone()), uid);
            var r = Relation(phid, p.I("i"), uid);
            if (icons is not null) r["i"] = Flags(icons);
            Notify(phid, 5, null, uid, patient: p);
            return p;
        }

        /// <summary>Replaces the patient's phones; known ids are kept, new numbers get a new unique id.</summary>
        void SetPhones(JsonObject p, JsonArray phones, string uid)
        {
            var own = p.A("pn").Select(x => x.I("i")).ToHashSet();
            var list = new JsonArray();
            foreach (var sent in phones.OfType<JsonObject>().Where(x => !string.IsNullOrWhiteSpace(x.S("p"))))
            {
                var phone = Store.Clean(sent);
                if (!own.Contains(phone.I("i"))) phone["i"] = db.NextId("phones");
                phone["pa"] = p.I("i");
                if (string.IsNullOrEmpty(phone.S("ph"))) phone["ph"] = uid;
                phone["t"] ??= 0;
                list.Add(phone);
            }
            p["pn"] = list;
        }

        /// <summary>PhoneNumberType Mobile (4), or a French mobile number (06/07, +336/+337).</summary>
        static bool IsMobile(JsonNode phone)
        {
            if (phone.I("t") == 4) return true;
            var digits = new string((phone.S("p") ?? "").Where(char.IsDigit).ToArray());
            if (digits.StartsWith("33") && digits.Length == 11) digits = "0" + digits[2..];
            return digits.Length == 10 && (digits.StartsWith("06") || digits.StartsWith("07"));
        }

        JsonObject RelationOut(JsonObject r)
        {
            var o = Store.Out(r);
            o["qf"] ??= new JsonArray();
            var p = PatientOut(db.Find("patients", r.I("paid"))) ?? new JsonObject { ["i"] = r.I("paid"), ["pn"] = new JsonArray() };
            // A removed relation reaches the client only as a deleted patient.
            if (r.B("_deleted") || db.Find("patients", r.I("paid")) is null) p["id"] = true;
            o["pa"] = p;
            return o;
        }

        IResult LastRelations(HttpContext c)
        {
            if (QDate(c) is not DateTime from) return Err(400, "Date invalide");
            var uid = Uid(c);
            var rows = db.Rows("relations").Where(r => r.S("phid") == uid).Select(RelationOut)
                .Where(r => (Store.Lmd(r) >= from || Store.Lmd(r["pa"].AsObject()) >= from) && (from > DateTime.MinValue || !r["pa"].B("id")))
                .OrderBy(Store.Lmd);
            return J(new JsonArray(rows.ToArray()));
        }

        IResult OfficeRelations(HttpContext c)
        {
            if (QDate(c, "plmd") is not DateTime plmd || QDate(c, "rlmd") is not DateTime rlmd) return Err(400, "Date invalide");
            var colleagues = Colleagues(Uid(c));
            var relations = db.Rows("relations").Where(r => colleagues.Contains(r.S("phid"))).ToList();
            var ids = relations.Select(r => r.I("paid")).ToHashSet();
            var patients = db.Rows("patients").Where(p => ids.Contains(p.I("i")) && Store.Lmd(p) >= plmd && (plmd > DateTime.MinValue || !p.B("id")));
            return J(new JsonObject
            {
                ["r"] = new JsonArray(relations.Where(r => Store.Lmd(r) >= rlmd && (rlmd > DateTime.MinValue || !r.B("_deleted")))
                    .Select(r => { var o = Store.Out(r); o["qf"] ??= new JsonArray(); return (JsonNode)o; }).ToArray()),
                ["p"] = new JsonArray(patients.Select(p => (JsonNode)PatientOut(p)).ToArray()),
            });
        }

        /// <summary>PatientEditModelApi: p Patient, m account mail, r relation, s/e "H:mm" slot filter hours, h icons.</summary>
        async Task<IResult> SavePatient(HttpContext c, bool create)
        {
            var m = await Body(c);
            if (m?["p"] is not JsonObject sent) return Err(400, "Patient manquant");
            var uid = Uid(c);
            JsonObject p;
            if (create)
                p = NewPatient(uid, sent, null, null, uid);
            else
            {
                p = db.Find("patients", sent.I("i"));
                if (p is null || p.B("id")) return Err(404, "Patient introuvable");
                if (!Related(p, Colleagues(uid))) return Err(403, "Patient d'un autre cabinet");
                foreach (var (key, value) in Store.Clean(sent).Where(x => x.Key is not ("i" or "id" or "pn" or "lmd" or "mb" or "g")))
                    p[key] = value?.DeepClone();
            }
            SetPhones(p, sent.A("pn"), uid);
            if (!string.IsNullOrEmpty(m.S("m")))
            {
                p["ac"] = m.S("m");
                p["act"] ??= Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            }
            Store.Stamp(p, uid);
            var r = Relation(uid, p.I("i"), uid);
            if (m["r"] is JsonObject rs)
                foreach (var (key, value) in Store.Clean(rs).Where(x => x.Key is not ("id" or "phid" or "paid" or "pa" or "lmd" or "mb" or "qf" or "rcd")))
                    r[key] = value?.DeepClone();
            if (Store.Hour(m.S("s")) is TimeSpan start) { r["sh"] = start.Hours; r["sa"] = start.Minutes; }
            if (Store.Hour(m.S("e")) is TimeSpan end) { r["eh"] = end.Hours; r["em"] = end.Minutes; }
            if (m["h"] is JsonArray icons) r["i"] = Flags(icons);
            return J(new JsonObject { ["i"] = p.I("i"), ["l"] = p.S("n"), ["f"] = p.S("f"), ["id"] = false, ["lmd"] = p.S("lmd") });
        }

        /// <summary>BulkPatientModel: p physician ids, q [{p Patient, mo Motive, cr CreationDate, llmd}]; updates match the id or "lrf".</summary>
        async Task<IResult> Bulk(HttpContext c, bool create)
        {
            var m = await Body(c);
            if (m is null) return Err(400, "Requête invalide");
            var uid = Uid(c);
            var physicians = m.A("p").Select(x => Physician(c, x?.GetValue<string>())).ToList();
            if (physicians.Count == 0) physicians.Add(uid);
            if (physicians.Contains(null)) return Err(403, "Praticien inconnu");
            var count = 0;
            foreach (var q in m.A("q").OfType<JsonObject>())
            {
                if (q["p"] is not JsonObject sent) continue;
                JsonObject p;
                if (create)
                    p = NewPatient(physicians[0], sent, null, null, uid);
                else
                {
                    p = db.Find("patients", sent.I("i"))
                        ?? db.Rows("patients").FirstOrDefault(x => !string.IsNullOrEmpty(sent.S("lrf")) && x.S("lrf") == sent.S("lrf"));
                    if (p is null || !Related(p, physicians)) continue;
                    foreach (var (key, value) in Store.Clean(sent).Where(x => x.Key is not ("i" or "id" or "pn" or "lmd" or "mb" or "g")))
                        p[key] = value?.DeepClone();
                }
                if (create || sent["pn"] is JsonArray) SetPhones(p, sent.A("pn"), uid);
                Store.Stamp(p, uid);
                foreach (var phid in physicians)
                {
                    var r = Relation(phid, p.I("i"), uid);
                    if (q.S("mo") is string motive) r["m"] = motive;
                    if (create && q.S("cr") is string created) r["rcd"] = created;
                    if (q["llmd"] is JsonNode llmd) r["llmd"] = llmd.DeepClone();
                }
                count++;
            }
            return J(JsonValue.Create(create ? $"{count} patients créés" : $"{count} patients mis à jour"));
        }

        /// <summary>PatientReminderModel: mails the patient (and children) the list of their coming appointments.</summary>
        async Task<IResult> MailSummary(HttpContext c)
        {
            var m = await Body(c);
            var uid = Uid(c);
            var p = db.Find("patients", m?.I("a") ?? 0);
            if (p is null || p.B("id")) return Err(404, "Patient introuvable");
            if (!Related(p, Colleagues(uid))) return Err(403, "Patient d'un autre cabinet");
            var to = string.IsNullOrWhiteSpace(m.S("f")) ? p.S("m") : m.S("f");
            if (string.IsNullOrWhiteSpace(to)) return Err(400, "Le patient n'a pas d'adresse mail");
            var patients = new HashSet<int> { p.I("i") };
            if (m.B("b")) patients.UnionWith(db.Rows("patients").Where(x => x.I("pid") == p.I("i") && !x.B("id")).Select(x => x.I("i")));
            var physicians = m.B("c") ? Colleagues(uid) : new List<string> { uid };
            var lines = db.Rows("appointments")
                .Where(a => !a.B("id") && a.NI("paid") is int id && patients.Contains(id) && physicians.Contains(a.S("phid")) && Booked.Contains(a.I("sa")) && a.D("st") >= DateTime.Now)
                .OrderBy(a => a.D("st"))
                .Select(a =>
                {
                    var st = a.D("st").Value;
                    var line = $"{st.ToString("dddd d MMMM yyyy 'à' HH:mm", French)} : {a.S("s")} avec {db.User(a.S("phid"))?.S("b")}";
                    if (m.B("h")) line += $" ({(a.D("et").Value - st).TotalMinutes} min)";
                    if (m.B("e") && a.A("ra").Count > 0)
                        line += " - " + string.Join(", ", a.A("ra").Select(x => db.Find("assets", x.I("c"))?.S("c")).Where(x => x is not null));
                    return line;
                }).ToList();
            var body = string.Join("\n", lines);
            if (!string.IsNullOrEmpty(m.S("g"))) body += "\n\n" + m.S("g");
            db.T("mails").Add(new JsonObject
            {
                ["to"] = to, ["cc"] = m.B("d") ? Me(c).S("mail") : null, ["subject"] = "Vos prochains rendez-vous", ["body"] = body,
                ["date"] = Store.F(Store.Now), ["_u"] = uid,
            });
            Notify(uid, 28, null, uid, patient: p, message: $"{PatientName(p)} : {lines.Count} rendez-vous envoyés à {to}");
            return J(JsonValue.Create($"Récapitulatif envoyé à {to}"));
        }

        /// <summary>
        /// Patients for a group SMS: the office's (isOffice) or one physician's, not archived; with withComingAppointment only
        /// those booked on [start, end] (a missing bound leaves that side open).
        /// </summary>
        (List<JsonObject>, IResult) SmsPatients(HttpContext c)
        {
            var physicians = QB(c, "isOffice") ? Colleagues(Uid(c)) : Physician(c, Q(c, "physicianId")) is string p ? new List<string> { p } : null;
            if (physicians is null) return (null, Err(403, "Praticien inconnu"));
            var ids = db.Rows("relations").Where(r => physicians.Contains(r.S("phid")) && !r.B("a") && !r.B("_deleted")).Select(r => r.I("paid")).ToHashSet();
            var patients = db.Rows("patients").Where(x => ids.Contains(x.I("i")) && !x.B("id"));
            if (QB(c, "withComingAppointment"))
            {
                var start = Store.D(Q(c, "start"));
                var end = Store.D(Q(c, "end"));
                var end2 = end?.TimeOfDay == TimeSpan.Zero ? end.Value.AddDays(1) : end?.AddTicks(1);
                var booked = db.Rows("appointments").Where(a => !a.B("id") && physicians.Contains(a.S("phid")) && Booked.Contains(a.I("sa"))
                                                                && (start is null || a.D("st") >= start) && (end2 is null || a.D("st") < end2))
                    .Select(a => a.I("paid")).ToHashSet();
                patients = patients.Where(x => booked.Contains(x.I("i")));
            }
            return (patients.ToList(), null);
        }

        /// <summary>BeneficiaryApiModel: pid 0 creates the patient read from the card, else links the card (nir, rank) to it.</summary>
        async Task<IResult> Beneficiary(HttpContext c)
        {
            var m = await Body(c);
            if (m is null) return Err(400, "Requête invalide");
            var uid = Uid(c);
            var phid = Physician(c, m.S("phid"));
            if (phid is null) return Err(403, "Praticien inconnu");
            JsonObject p;
            if (m.I("pid") == 0)
            {
                if (m["pa"] is not JsonObject sent) return Err(400, "Patient manquant");
                p = NewPatient(phid, sent, null, null, uid);
                SetPhones(p, sent.A("pn"), uid);
            }
            else
            {
                p = db.Find("patients", m.I("pid"));
                if (p is null || p.B("id")) return Err(404, "Patient introuvable");
                if (!Related(p, Colleagues(uid))) return Err(403, "Patient d'un autre cabinet");
                Relation(phid, p.I("i"), uid);
            }
            p["nir"] = m.S("nir");
            p["rn"] = m.I("rn");
            p["_cnir"] = m.S("cnir");
            Store.Stamp(p, uid);
            return J(new JsonObject { ["a"] = p.I("i") });
        }
    }
}

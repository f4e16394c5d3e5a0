// Stands in for the backend's appointment, agenda and SMS routes, which can't be had here.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class Api
    {
        // AppointmentStatus: Available0 ToBeConfirmed1 Confirmed2 NotConfirmed3 ToBeCancelled4 Cancelled5 InWaitingRoow6 Present7 Absent8
        static readonly int[] Booked = { 1, 2, 6, 7, 8 };

        void MapAppointments(WebApplication app)
        {
            app.MapGet("/api/Appointment", (HttpContext c) =>
            {
                if (QDate(c) is not DateTime from) return Err(400, "Date invalide");
                var scope = Scope(c);
                return J(Page(Since("appointments", from, a => scope.Contains(a.S("phid"))), from, Store.Out));
            });
            app.MapPost("/api/Appointment", H(NewAppointments));
            app.MapPut("/api/Appointment", H(Edit));
            app.MapPost("/api/Appointment/Check", H(CheckAppointment));
            app.MapGet("/api/Appointment/Check", (HttpContext c) =>
            {
                var phid = Physician(c, Q(c, "userId"));
                if (phid is null) return Err(403, "Praticien inconnu");
                if (Store.D(Q(c, "start")) is not DateTime start || !double.TryParse(Q(c, "duration"), NumberStyles.Float, Store.Inv, out var minutes))
                    return Err(400, "Date ou durée invalide");
                return J(CheckRecurrence(phid, start, TimeSpan.FromMinutes(minutes), int.TryParse(Q(c, "reccurenceCount"), out var n) ? n : 1, 0));
            });
            app.MapGet("/api/Appointment/CheckMove", CheckMove);
            app.MapPost("/api/Appointment/Many", H(Many));
            app.MapPut("/api/Appointment/Action", Action);
            app.MapPost("/api/Appointment/SmsForOffice", H(SmsForOffice));
            app.MapGet("/api/Appointment/SmsForOfficeByDay", SmsForOfficeByDay);
            app.MapGet("/api/Appointment/SmsSummary", SmsSummary);
            app.MapGet("/api/Agenda/WeekTypes", (HttpContext c) =>
            {
                var phid = Physician(c, Q(c, "userId"));
                if (phid is null) return Err(403, "Praticien inconnu");
                return J(new JsonArray(db.Rows("agendaConfigs").Where(x => x.S("_phid") == phid).Select(Store.Out).ToArray()));
            });
            app.MapPost("/api/Agenda/AssignWeek", H(AssignWeek));
            app.MapPost("/api/Agenda/NewSlot", H(NewSlot));
        }

        // ---------- appointment helpers ----------

        /// <summary>The appointment if the user sees its physician (self or colleague), else an error result.</summary>
        (JsonObject, IResult) Visible(HttpContext c, int id)
        {
            var a = db.Find("appointments", id);
            if (a is null || a.B("id")) return (null, Err(404, "Rendez-vous introuvable"));
            return Colleagues(Uid(c)).Contains(a.S("phid")) ? (a, null) : (null, Err(403, "Rendez-vous d'un autre cabinet"));
        }

        JsonObject CreateAppointment(string phid, DateTime start, DateTime end, string uid)
        {
            var a = new JsonObject
            {
                ["i"] = db.NextId("appointments"), ["s"] = "", ["sa"] = 0, ["st"] = Store.F(start), ["et"] = Store.F(end), ["phid"] = phid,
                ["paid"] = null, ["_c"] = Store.F(Store.Now),
            };
            Store.Normalize(a);
            Store.Stamp(a, uid);
            db.T("appointments").Add(a);
            return a;
        }

        /// <summary>Bumps lmd and counts the change (SmsSummary's modifications count).</summary>
        static void Touch(JsonObject a, string uid)
        {
            a["_mods"] = a.I("_mods") + 1;
            Store.Stamp(a, uid);
        }

        void Book(JsonObject a, JsonObject patient, bool confirmed, bool canConfirm, string description, string uid)
        {
            a["paid"] = patient.I("i");
            a["s"] = PatientName(patient);
            a["sa"] = confirmed ? 2 : 1;
            a["c"] = canConfirm;
            if (description is not null) a["d"] = description;
            a["_c"] = Store.F(Store.Now);
            Touch(a, uid);
            var relation = Relation(a.S("phid"), patient.I("i"), uid);
            relation["la"] = Store.F(Store.Now);
            Notify(a.S("phid"), confirmed ? 0 : 1, a, uid);
        }

        static string PatientName(JsonObject p) => $"{p.S("n")} {p.S("f")}".Trim();

        void SetAssets(JsonObject a, JsonArray selection)
        {
            var links = new JsonArray();
            foreach (var s in selection.Where(x => x.B("b")))
                links.Add(new JsonObject { ["a"] = db.NextId("assetLinks"), ["b"] = Store.F(Store.Now), ["c"] = s.I("a"), ["d"] = a.I("i") });
            a["ra"] = links;
            a["ha"] = links.Count > 0;
        }

        static void SetMotives(JsonObject a, JsonArray selection) =>
            a["rm"] = new JsonArray(selection.Where(x => x.B("b")).Select(s => (JsonNode)new JsonObject { ["a"] = Store.F(Store.Now), ["b"] = a.I("i"), ["c"] = s.I("a") }).ToArray());

        IEnumerable<JsonObject> Overlapping(string phid, DateTime start, DateTime end, ICollection<int> except) =>
            db.Rows("appointments").Where(x => x.S("phid") == phid && !x.B("id") && !except.Contains(x.I("i"))
                                               && x.D("st") < end && x.D("et") > start);

        /// <summary>As AppointmentCheckDTO.TryAddReason: only confirmed or to-be-confirmed appointments conflict.</summary>
        static (int reason, string message)? Conflict(JsonObject m) => (m.I("sa"), m.B("ip")) switch
        {
            (1, true) => (4, "rendez-vous privé à confirmer"),
            (1, false) => (2, $"rendez-vous à confirmer avec {m.S("s")}"),
            (2, true) => (3, "rendez-vous privé"),
            (2, false) => (1, $"rendez-vous avec {m.S("s")}"),
            _ => null,
        };

        static CultureInfo French
        {
            get
            {
                try { return CultureInfo.GetCultureInfo("fr-FR"); }
                catch (CultureNotFoundException) { return Store.Inv; }
            }
        }

        /// <summary>Weekly repeats k = 1..count of a slot; each conflict comes back marked "don't add".</summary>
        JsonObject CheckRecurrence(string phid, DateTime start, TimeSpan length, int count, int exclude)
        {
            var results = new JsonArray();
            for (var k = 1; k <= count; k++)
            {
                var s = start.AddDays(7 * k);
                foreach (var m in Overlapping(phid, s, s + length, new[] { exclude }))
                {
                    if (Conflict(m) is not var (reason, message)) continue;
                    var st = m.D("st").Value;
                    results.Add(new JsonObject
                    {
                        ["a"] = m.I("i"), ["b"] = k, ["c"] = Store.F(st), ["d"] = message, ["e"] = true, ["g"] = reason,
                        ["h"] = st.ToString("dddd d MMMM", French), ["j"] = st.ToString("dd-MM-yyyy", Store.Inv),
                    });
                }
            }
            return new JsonObject { ["a"] = start.AddDays(7 * count).ToString("dd/MM/yyyy", Store.Inv), ["b"] = results.Count, ["c"] = results };
        }

        /// <summary>Repeat k of a recurring booking is skipped when the check sent back says "don't add" (unless forced).</summary>
        static bool Skipped(JsonArray checks, int k) => checks.Any(x => x.I("b") == k && x.B("e") && !x.B("i"));

        /// <summary>The patient's following appointments of the same series: same physician, weekday and time.</summary>
        List<JsonObject> Series(JsonObject a)
        {
            var st = a.D("st").Value;
            return db.Rows("appointments").Where(x => !x.B("id") && x.S("phid") == a.S("phid") && a.NI("paid") is int p && x.NI("paid") == p
                    && new[] { 1, 2 }.Contains(x.I("sa")) && x.D("st") is DateTime s && s > st && s.DayOfWeek == st.DayOfWeek && s.TimeOfDay == st.TimeOfDay)
                .OrderBy(x => x.D("st")).ToList();
        }

        // ---------- routes ----------

        async Task<IResult> CheckAppointment(HttpContext c)
        {
            var a = await Body(c);
            var phid = Physician(c, a?.S("phid"));
            if (phid is null) return Err(403, "Praticien inconnu");
            if (a.D("st") is not DateTime st || a.D("et") is not DateTime et) return Err(400, "Dates invalides");
            return J(CheckRecurrence(phid, st, et - st, int.TryParse(Q(c, "reccurenceCount"), out var n) ? n : 1, a.I("i")));
        }

        IResult CheckMove(HttpContext c)
        {
            var (a, error) = Visible(c, int.TryParse(Q(c, "id"), out var id) ? id : 0);
            if (error is not null) return error;
            if (Store.D(Q(c, "date")) is not DateTime date || Store.Hour(Q(c, "time")) is not TimeSpan time) return Err(400, "Date ou heure invalide");
            var shift = date.Date + time - a.D("st").Value;
            var series = Series(a);
            var own = series.Select(x => x.I("i")).Append(a.I("i")).ToList();
            var results = new JsonArray();
            var order = 0;
            foreach (var m in series)
            {
                var ns = m.D("st").Value + shift;
                var ne = int.TryParse(Q(c, "duration"), out var d) && d > 0 ? ns.AddMinutes(d) : m.D("et").Value + shift;
                var conflict = Overlapping(m.S("phid"), ns, ne, own).Select(Conflict).FirstOrDefault(x => x is not null);
                results.Add(new JsonObject
                {
                    ["a"] = ++order, ["i"] = m.I("i"), ["b"] = m.D("st").Value.ToString("dd/MM/yyyy HH:mm", Store.Inv), ["c"] = m.I("sa"),
                    ["d"] = ns.ToString("dd/MM/yyyy HH:mm", Store.Inv), ["e"] = conflict is not null, ["f"] = conflict?.reason ?? 5, ["g"] = conflict?.message ?? "",
                });
            }
            return J(new JsonObject { ["c"] = results });
        }

        /// <summary>Books a patient on Available slots ("ag") or on a new slot ("ac" + "af" + "ad" + "ae").</summary>
        async Task<IResult> NewAppointments(HttpContext c)
        {
            var m = await Body(c);
            if (m is null) return Err(400, "Requête invalide");
            var uid = Uid(c);
            var slots = new List<JsonObject>();
            if (m.B("ac"))
            {
                if (m.D("af") is not DateTime day || Store.Hour(m.S("ad")) is not TimeSpan hour) return Err(400, "Date ou heure invalide");
                var start = day.Date + hour;
                slots.Add(CreateAppointment(uid, start, start.AddMinutes(m.I("ae", 30)), uid));
            }
            else
            {
                foreach (var id in m.A("ag").Select(Int))
                {
                    var (slot, error) = Visible(c, id);
                    if (error is not null) return error;
                    if (slot.I("sa") != 0 || slot.NI("paid") is not null) return Err(409, "Ce créneau n'est plus disponible");
                    slots.Add(slot);
                }
                if (slots.Count == 0) return Err(400, "Aucun créneau choisi");
            }
            var patient = m.B("g")
                ? NewPatient(slots[0].S("phid"), new JsonObject { ["n"] = m.S("l") }, m["m"] as JsonObject, null, uid)
                : db.Find("patients", m["f"].I("i"));
            if (patient is null || patient.B("id")) return Err(400, "Patient introuvable");
            foreach (var slot in slots)
                Book(slot, patient, m.B("e"), m.B("b"), string.IsNullOrEmpty(m.S("j")) ? null : m.S("j"), uid);
            if (m.B("h"))
            {
                var relation = Relation(slots[0].S("phid"), patient.I("i"), uid);
                relation["iq"] = true;
                relation["qd"] = Store.F(Store.Now);
            }
            return J(Success(new JsonObject { ["i"] = patient.I("i"), ["l"] = patient.S("n"), ["f"] = patient.S("f"), ["id"] = false, ["lmd"] = patient["lmd"]?.DeepClone() }));
        }

        /// <summary>The SuccessModel&lt;T&gt; answer of Edit and New.</summary>
        static JsonObject Success(JsonObject model) => new() { ["IsSuccess"] = true, ["Messages"] = new JsonArray(), ["Model"] = model };

        /// <summary>EditRdvModel: "r" is the AppointmentAction (AddPatient0 DeleteSlot1 Move2 Update3 Cancel4 Unconfirm5 Confirm6 Reset7).</summary>
        async Task<IResult> Edit(HttpContext c)
        {
            var m = await Body(c);
            if (m?["a"] is not JsonObject sent) return Err(400, "Rendez-vous manquant");
            var (a, error) = Visible(c, sent.I("i"));
            if (error is not null) return error;
            var uid = Uid(c);
            switch (m.I("r"))
            {
                case 0:
                    var patient = m.I("b") > 0 ? db.Find("patients", m.I("b"))
                        : m.B("f") ? NewPatient(a.S("phid"), new JsonObject { ["n"] = m.S("c"), ["f"] = m.S("d"), ["m"] = m.S("s"), ["ad"] = m.S("b0"), ["c"] = m.S("c1"), ["z"] = m.S("c2"), ["bd"] = m.S("c6") }, m["h"] as JsonObject, m.A("c5"), uid)
                        : null;
                    if (patient is null || patient.B("id")) return Err(400, "Patient introuvable");
                    if (a.NI("paid") is not null && a.I("sa") != 0) return Err(409, "Ce créneau n'est plus disponible");
                    Book(a, patient, m.B("g"), sent.B("c"), m.S("e"), uid);
                    if (m.B("t"))
                    {
                        var length = a.D("et").Value - a.D("st").Value;
                        for (var k = 1; k <= m.I("u", 1); k++)
                        {
                            if (Skipped(m.A("v"), k)) continue;
                            var s = a.D("st").Value.AddDays(7 * k);
                            Book(CreateAppointment(a.S("phid"), s, s + length, uid), patient, m.B("g"), sent.B("c"), m.S("e"), uid);
                        }
                    }
                    break;
                case 1:
                    if (ShortAction(a, 0, uid) is IResult refused) return refused;
                    break;
                case 2:
                    if (m.D("i") is not DateTime day || Store.Hour(m.S("j")) is not TimeSpan hour) return Err(400, "Date ou heure invalide");
                    var series = m.B("y") ? Series(a) : new List<JsonObject>();
                    var previous = a.D("st").Value;
                    var shift = day.Date + hour - previous;
                    var newLength = m.I("k") > 0 ? TimeSpan.FromMinutes(m.I("k")) : a.D("et").Value - previous;
                    a["st"] = Store.F(previous + shift);
                    a["et"] = Store.F(previous + shift + newLength);
                    Touch(a, uid);
                    Notify(a.S("phid"), 12, a, uid, previous);
                    foreach (var x in series.Where(x => !m.A("z").Any(z => z.I("i") == x.I("i") && z.B("e"))))
                    {
                        var was = x.D("st").Value;
                        x["st"] = Store.F(was + shift);
                        x["et"] = Store.F(x.D("et").Value + shift);
                        Touch(x, uid);
                        Notify(x.S("phid"), 12, x, uid, was);
                    }
                    break;
                case 3:
                    a["d"] = m.S("e");
                    a["ih"] = m.B("m");
                    a["ib"] = m.B("n");
                    if (m.I("a7") > 0)
                        a["et"] = Store.F(a.D("st").Value.AddMinutes(m.I("a7")));
                    if (m.B("a6"))
                        foreach (var free in Overlapping(a.S("phid"), a.D("st").Value, a.D("et").Value, new[] { a.I("i") }).Where(x => x.I("sa") == 0 && x.NI("paid") is null).ToList())
                        {
                            free["id"] = true;
                            Touch(free, uid);
                        }
                    Touch(a, uid);
                    break;
                case 4:
                    a["sa"] = 5;
                    a["lc"] = sent.B("lc");
                    Touch(a, uid);
                    Notify(a.S("phid"), 3, a, uid);
                    if (m.B("l"))
                        CreateAppointment(a.S("phid"), a.D("st").Value, a.D("et").Value, uid);
                    break;
                case 5:
                    ShortAction(a, 2, uid);
                    break;
                case 6:
                    ShortAction(a, 1, uid);
                    break;
                case 7:
                    ShortAction(a, 4, uid);
                    break;
                default:
                    return Err(400, "Action inconnue");
            }
            if (m.B("q")) SetAssets(a, m.A("a4"));
            if (m.B("a3")) SetMotives(a, m.A("a5"));
            if (m.B("d3"))
                LinkPrescriptions(a, m.A("d4").Where(x => x.B("b")).Select(x => x.I("a")).Concat(m.A("c9").Select(Int)),
                    m.B("c8") ? m["c7"] as JsonObject : null, m.B("c0") ? m["d1"] as JsonObject : null, m.I("d2"), uid);
            if (m.B("q") || m.B("a3") || m.B("d3")) Store.Stamp(a, uid);
            return J(Success(Store.Out(a)));
        }

        IResult Action(HttpContext c)
        {
            var (a, error) = Visible(c, int.TryParse(Q(c, "id"), out var id) ? id : 0);
            if (error is not null) return error;
            if (!int.TryParse(Q(c, "action"), out var action) || action is < 0 or > 15) return Err(400, "Action inconnue");
            return ShortAction(a, action, Uid(c)) ?? J(new JsonObject());
        }

        /// <summary>AppointmentShortAction: Delete0 Confirm1 Refuse2 Cancel3 Reset4 Waiting5 Absent6 Present7 HideInAgenda8 Notify9
        /// Block10 Unblock11 AtHome12 AtOffice13 ToBill14 RemoveToBill15. Returns an error result when refused.</summary>
        IResult ShortAction(JsonObject a, int action, string uid)
        {
            // Status set by the action, and the notification it raises.
            (int status, int type)? change = action switch
            {
                1 => (2, 8), 2 => (3, 4), 3 => (5, 3), 4 => (a.NI("paid") is null ? 0 : 2, 32), 5 => (6, 38), 6 => (8, 40), 7 => (7, 39), _ => null,
            };
            switch (action)
            {
                case 0:
                    if (a.NI("paid") is not null && a.I("sa") != 0) return Err(409, "Seul un créneau libre peut être supprimé, annulez d'abord le rendez-vous");
                    a["id"] = true;
                    break;
                case 8: a["h"] = true; break;
                case 9: Notify(a.S("phid"), 10, a, uid); break;
                case 10: a["ib"] = true; break;
                case 11: a["ib"] = false; break;
                case 12: a["ih"] = true; break;
                case 13: a["ih"] = false; break;
                case 14: a["b"] = true; break;
                case 15: a["b"] = false; break;
            }
            if (change is var (status, type))
            {
                a["sa"] = status;
                Notify(a.S("phid"), type, a, uid);
            }
            Touch(a, uid);
            return null;
        }

        async Task<IResult> Many(HttpContext c)
        {
            var m = await Body(c);
            if (m is null) return Err(400, "Requête invalide");
            var uid = Uid(c);
            var picks = new List<(JsonObject slot, string phid, DateTime start)>();
            foreach (var q in m.A("q"))
            {
                var phid = Physician(c, q.S("c"));
                if (phid is null) return Err(403, "Praticien inconnu");
                if (q.I("a") > 0)
                {
                    var (slot, error) = Visible(c, q.I("a"));
                    if (error is not null) return error;
                    if (slot.I("sa") != 0 || slot.NI("paid") is not null) return Err(409, "Ce créneau n'est plus disponible");
                    picks.Add((slot, phid, default));
                }
                else if (Store.D(q.S("b")) is DateTime day && Store.Hour(q.S("d")) is TimeSpan hour)
                    picks.Add((null, phid, day.Date + hour));
                else return Err(400, "Date ou heure invalide");
            }
            if (picks.Count == 0) return Err(400, "Aucun créneau choisi");
            var phone = m["h"] as JsonObject;
            if (phone is not null && phone["t"] is null) phone["t"] = m.I("l");
            var patient = m.I("n") > 0 ? db.Find("patients", m.I("n"))
                : m.B("m") ? NewPatient(picks[0].phid, new JsonObject { ["n"] = m.S("e"), ["f"] = m.S("f"), ["m"] = m.S("g"), ["ad"] = m.S("i"), ["c"] = m.S("j"), ["z"] = m.S("k"), ["bd"] = m.S("s") }, phone, m.A("r"), uid)
                : null;
            if (patient is null || patient.B("id")) return Err(400, "Patient introuvable");
            foreach (var (picked, phid, start) in picks)
            {
                var slot = picked ?? CreateAppointment(phid, start, start.AddMinutes(m.I("v") > 0 ? m.I("v") : 30), uid);
                if (m.I("v") > 0) slot["et"] = Store.F(slot.D("st").Value.AddMinutes(m.I("v")));
                slot["ih"] = m.B("u");
                Book(slot, patient, m.B("d"), m.B("c"), m.S("o"), uid);
                SetAssets(slot, m.A("p"));
                SetMotives(slot, m.A("t"));
                LinkPrescriptions(slot, m.A("y").Select(Int), m.B("x") ? m["w"] as JsonObject : null, m.B("z") ? m["a0"] as JsonObject : null, m.I("a1"), uid);
            }
            return J(new JsonObject());
        }

        // ---------- SMS ----------

        JsonObject SmsAppointment(JsonObject a) => new()
        {
            ["i"] = a.I("i"), ["s"] = a.S("s"), ["sa"] = a.I("sa"), ["st"] = a.S("st"), ["et"] = a.S("et"), ["phid"] = a.S("phid"),
            ["paid"] = a.NI("paid"), ["pa"] = PatientOut(db.Find("patients", a.I("paid"))), ["ih"] = a.B("ih"), ["b"] = a.B("b"),
        };

        IEnumerable<JsonObject> ForSms(IEnumerable<string> physicians, DateTime from, DateTime to, ICollection<int> statuses) =>
            db.Rows("appointments").Where(a => !a.B("id") && !a.B("ip") && a.NI("paid") is not null && physicians.Contains(a.S("phid"))
                                               && statuses.Contains(a.I("sa")) && a.D("st") >= from && a.D("st") <= to)
                .OrderBy(a => a.S("phid")).ThenBy(a => a.D("st"));

        /// <summary>The office's reminders for the day the trigger aims at (as SmsService.GetStartDate), over one day.</summary>
        async Task<IResult> SmsForOffice(HttpContext c)
        {
            var m = await Body(c);
            var today = DateTime.Today;
            DateTime? start = m?.I("t", -1) switch { 0 or 4 => today.AddDays(1), 1 => today.AddDays(2), 5 => today.AddDays(3), 3 => DateTime.Now, _ => null };
            if (start is null) return Err(400, "Déclencheur inconnu");
            var physicians = SmsShared(Uid(c));
            var statuses = m.B("i") ? new[] { 1, 2 } : new[] { 2 };
            var appointments = ForSms(physicians, start.Value, start.Value.AddDays(1), statuses).Select(SmsAppointment).ToArray();
            return J(new JsonObject
            {
                ["a"] = new JsonArray(appointments),
                ["b"] = new JsonArray(physicians.Select(id => (JsonNode)SmsColor(db.User(id))).ToArray()),
            });
        }

        IResult SmsForOfficeByDay(HttpContext c)
        {
            var phid = Physician(c, Q(c, "id"));
            if (phid is null) return Err(403, "Praticien inconnu");
            if (Store.D(Q(c, "date")) is not DateTime date) return Err(400, "Date invalide");
            var statuses = QB(c, "includeCancelledAppointments") ? Booked.Concat(new[] { 3, 4, 5 }).ToArray() : Booked;
            var appointments = ForSms(new[] { phid }, date.Date, date.Date.AddDays(1).AddTicks(-1), statuses).Select(SmsAppointment).ToArray();
            return J(new JsonObject { ["a"] = new JsonArray(appointments), ["b"] = new JsonArray(SmsColor(db.User(phid))) });
        }

        /// <summary>
        /// Patients to write to, by criteria (AppointmentSummaryCriteria): Last0 = the 20 last modified appointments,
        /// BookedThatDay1, StartThatDay2, WithAppointmentThisWeek3, WithAppointmentNextWeek4. Id "-1" = the whole office.
        /// </summary>
        IResult SmsSummary(HttpContext c)
        {
            var id = Q(c, "id");
            var colleagues = Colleagues(Uid(c));
            var physicians = id == "-1" ? colleagues : Physician(c, id) is string p ? new List<string> { p } : null;
            if (physicians is null) return Err(403, "Praticien inconnu");
            if (Store.D(Q(c, "date")) is not DateTime date) return Err(400, "Date invalide");
            date = date.Date;
            var booked = db.Rows("appointments").Where(a => !a.B("id") && !a.B("ip") && a.NI("paid") is not null && physicians.Contains(a.S("phid"))).ToList();
            var monday = date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
            bool On(DateTime? d, DateTime from, int days) => d >= from && d < from.AddDays(days);
            IEnumerable<JsonObject> chosen = (int.TryParse(Q(c, "criteria"), out var k) ? k : -1) switch
            {
                0 => booked.OrderByDescending(Store.Lmd).Take(20),
                1 => booked.Where(a => On(a.D("_c"), date, 1)),
                2 => booked.Where(a => On(a.D("st"), date, 1)),
                3 => booked.Where(a => On(a.D("st"), monday, 7)),
                4 => booked.Where(a => On(a.D("st"), monday.AddDays(7), 7)),
                _ => null,
            };
            if (chosen is null) return Err(400, "Critère inconnu");
            var summaries = chosen.GroupBy(a => a.I("paid")).Select(g =>
            {
                var patient = db.Find("patients", g.Key);
                var coming = booked.Where(a => a.I("paid") == g.Key && new[] { 1, 2 }.Contains(a.I("sa")) && a.D("st") >= date).OrderBy(a => a.D("st"));
                return (JsonNode)new JsonObject
                {
                    ["a"] = g.Key,
                    ["b"] = new JsonObject { ["i"] = g.Key, ["n"] = patient?.S("n"), ["f"] = patient?.S("f"), ["pn"] = PatientOut(patient)?["pn"]?.DeepClone() ?? new JsonArray() },
                    ["c"] = g.Sum(a => a.I("_mods")),
                    ["d"] = new JsonArray(coming.Select(a => (JsonNode)new JsonObject { ["a"] = a.I("i"), ["b"] = a.S("st"), ["c"] = a.S("phid") }).ToArray()),
                };
            });
            return J(new JsonObject
            {
                ["a"] = new JsonArray(summaries.ToArray()),
                ["b"] = new JsonArray(colleagues.Select(x => (JsonNode)OfficePhysician(db.User(x))).ToArray()),
            });
        }

        // ---------- agenda ----------

        /// <summary>Creates the Available slots of a week template ("_slots") on [b, c], every 1-3 weeks ("n").</summary>
        async Task<IResult> AssignWeek(HttpContext c)
        {
            var m = await Body(c);
            if (m is null) return Err(400, "Requête invalide");
            var uid = Uid(c);
            var phid = QB(c, "isOffice") ? Physician(c, m.S("h")) : uid;
            if (phid is null) return Err(403, "Praticien inconnu");
            var config = db.Find("agendaConfigs", m.I("a"));
            if (config is null || config.S("_phid") != phid) return Err(404, "Semaine type introuvable");
            if (m.D("b") is not DateTime first || m.D("c") is not DateTime last) return Err(400, "Dates invalides");
            // The app names a bank holiday by its day "dd-MM-yyyy" ("j", AssignWeekViewModel.CheckBankHolidays), not by "c".
            var skipped = m.A("f").Where(x => x.B("e"))
                .Select(x => DateTime.TryParseExact(x.S("j"), "dd-MM-yyyy", Store.Inv, DateTimeStyles.None, out var d) ? d : x.D("c")?.Date).ToHashSet();
            if (m.B("g"))
                foreach (var free in db.Rows("appointments").Where(a => a.S("phid") == phid && !a.B("id") && a.I("sa") == 0 && a.NI("paid") is null
                                                                        && a.D("st") >= first.Date && a.D("st") < last.Date.AddDays(1)).ToList())
                {
                    free["id"] = true;
                    Touch(free, uid);
                }
            for (var day = first.Date; day <= last.Date; day = day.AddDays(1))
            {
                if ((day - first.Date).Days / 7 % (m.I("n") + 1) != 0 || skipped.Contains(day)) continue;
                foreach (var t in config.A("_slots").Where(t => t.I("day") == (int)day.DayOfWeek))
                {
                    var start = day + (Store.Hour(t.S("start")) ?? TimeSpan.Zero);
                    if (m.B("d") && db.Rows("appointments").Any(a => a.S("phid") == phid && !a.B("id") && a.D("st") == start)) continue;
                    var slot = CreateAppointment(phid, start, start.AddMinutes(t.I("duration", 30)), uid);
                    slot["ih"] = t.B("ih");
                    slot["ib"] = t.B("ib");
                    SetAssets(slot, new JsonArray(t.A("assets").Select(x => (JsonNode)new JsonObject { ["a"] = Int(x), ["b"] = true }).ToArray()));
                    SetMotives(slot, new JsonArray(t.A("motives").Select(x => (JsonNode)new JsonObject { ["a"] = Int(x), ["b"] = true }).ToArray()));
                }
            }
            config["c"] = Store.F(Store.Now);
            return J(new JsonObject());
        }

        /// <summary>NewSlotModel, "x" NewSlotAction: 0 free slot, 1 appointment with a patient, 2 private appointment; "p"/"q" repeat it weekly.</summary>
        async Task<IResult> NewSlot(HttpContext c)
        {
            var m = await Body(c);
            if (m is null) return Err(400, "Requête invalide");
            var uid = Uid(c);
            var phid = QB(c, "isOffice") ? Physician(c, m.S("z")) : uid;
            if (phid is null) return Err(403, "Praticien inconnu");
            if (m.D("a") is not DateTime day || Store.Hour(m.S("b")) is not TimeSpan hour) return Err(400, "Date ou heure invalide");
            var action = m.I("x");
            JsonObject patient = null;
            if (action == 1)
            {
                var phone = m["l"] as JsonObject;
                if (phone is not null && phone["t"] is null) phone["t"] = m.I("m");
                patient = m.I("o") > 0 ? db.Find("patients", m.I("o"))
                    : m.B("n") ? NewPatient(phid, new JsonObject { ["n"] = m.S("i"), ["f"] = m.S("j"), ["m"] = m.S("k"), ["ad"] = m.S("4"), ["c"] = m.S("5"), ["z"] = m.S("6"), ["bd"] = m.S("10") }, phone, m.A("9"), uid)
                    : null;
                if (patient is null || patient.B("id")) return Err(400, "Patient introuvable");
            }
            else if (action != 0 && action != 2) return Err(400, "Action inconnue");
            var start = day.Date + hour;
            var count = m.B("p") ? m.I("q") : 0;
            for (var k = 0; k <= count; k++)
            {
                if (k > 0 && Skipped(m.A("h"), k)) continue;
                var s = start.AddDays(7 * k);
                var slot = CreateAppointment(phid, s, s.AddMinutes(m.I("c", 30)), uid);
                slot["ih"] = m.B("e");
                SetAssets(slot, m.A("f"));
                SetMotives(slot, m.A("g"));
                if (action == 0)
                    slot["ib"] = m.B("d");
                else if (action == 1)
                {
                    Book(slot, patient, m.B("w"), m.B("v"), m.S("s"), uid);
                    LinkPrescriptions(slot, m.A("a3").Select(Int), m.B("a2") ? m["a1"] as JsonObject : null, m.B("a4") ? m["a5"] as JsonObject : null, m.I("a6"), uid);
                }
                else
                {
                    slot["ip"] = true;
                    slot["s"] = m.S("y");
                    slot["d"] = m.S("s");
                    slot["sa"] = 2;
                }
            }
            return J(new JsonObject());
        }
    }
}

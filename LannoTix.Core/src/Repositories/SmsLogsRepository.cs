/*
 * Reads and writes SMS bulk logs and their per-message log items through DbAccessor. The bulk-id
 * lookup also joins each item to its appointment in memory, filling in missing display fields from
 * it. The other queries filter items by date range and SMS type, or by patient ids and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Repositories
{
    public class SmsLogsRepository
    {
        private readonly DbAccessor _db;
        
        public SmsLogsRepository(DbAccessor db)
        {
            _db = db;
        }

        public async Task<SmsBulkLog> SmsBulkLog(int bulkId)
        {
            return await _db.GetItemAsync<SmsBulkLog>(x => x.Id == bulkId);
        }

        public async Task Add(SmsBulkLog smsBulkLog)
        {
            await _db.InsertAsync(smsBulkLog);
        }

        public async Task Add(SmsLogItem smsLogItem)
        {
            await _db.InsertAsync(smsLogItem);
        }

        public async Task Update(SmsBulkLog smsBulkLog)
        {
            await _db.UpdateAsync(smsBulkLog);
        }

        public async Task<IEnumerable<SmsLogItem>> SmsLogItems(int bulkId)
        {
            // Items whose SmsTraceId equals the bulk id, sorted by their stored StartDateTime
            // before any values are copied from appointments.
            var traces = (await _db.GetAllAsync<SmsLogItem>(x => x.SmsTraceId == bulkId)).OrderBy(x=>x.StartDateTime).ToList();
            var appointmentIds = traces.Select(x => x.AppointmentId);
            // One query loads every referenced appointment instead of one query per item.
            var appointments = await _db.GetAllAsync<Appointment>(x => appointmentIds.Contains(x.Id));
            foreach(var trace in traces)
            {
                // An item whose appointment is not found keeps a null Appointment and its stored
                // fields.
                var app = appointments.FirstOrDefault(x => x.Id == trace.AppointmentId);
                trace.Appointment = app;
                // Only items with no subject of their own take subject, status and start time from
                // the appointment. Items that already have a subject keep their own values.
                if (app != null && string.IsNullOrEmpty(trace.Subject))
                {
                    trace.Subject = app.Subject;
                    trace.Status = app.Status;
                    trace.StartDateTime = app.StartDateTime;
                }
            }
            return traces;
        }

        public async Task<IEnumerable<SmsLogItem>> SmsLogItems(DateTime minDate, DateTime maxDate, SmsType type)
        {
            // Both bounds are inclusive.
            return await _db.GetAllAsync<SmsLogItem>(x => x.StartDateTime >= minDate && x.StartDateTime <= maxDate && x.SmsType == type);
        }

        public async Task<IEnumerable<SmsLogItem>> SmsLogItems(IEnumerable<int> patientIds, SmsType type)
        {
            // Returns items of the given type whose patient id is in the supplied list. An empty
            // list yields no items.
            return await _db.GetAllAsync<SmsLogItem>(x => patientIds.Contains(x.PatientId) && x.SmsType == type);
        }
    }
}

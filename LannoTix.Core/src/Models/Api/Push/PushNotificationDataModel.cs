/*
 * Turns the string key-value data of a push notification into typed fields. The data constructor
 * matches keys exactly and ignores unknown ones. Numeric entries go through ParseInt, which maps
 * blank or non-numeric text to null.
 */
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Api.Push
{
    public class PushNotificationDataModel
    {
        public PushNotificationDataModel()
        {

        }

        public PushNotificationDataModel(IDictionary<string, string> data)
        {
            foreach (var item in data)
            {
                switch (item.Key)
                {
                    case "Title":
                        Title = item.Value;
                        break;
                    case "Body":
                        Body = item.Value;
                        break;
                    case "ChannelId":
                        ChannelId = item.Value;
                        break;
                    case "AppointmentId":
                        AppointmentId = ParseInt(item.Value);
                        break;
                    case "PatientId":
                        PatientId = ParseInt(item.Value);
                        break;
                    case "NotificationRedirection":
                        var val = ParseInt(item.Value);
                        // Any integer is cast, including one with no named member; when the value
                        // is missing or unparsable, the property keeps its default value.
                        if (val != null)
                        {
                            NotificationRedirection = (NotificationRedirection)val;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns null for null or empty text and for text that int.Parse rejects with
        /// FormatException, so "42" gives 42 and "4x" gives null. Out-of-range text such as
        /// "99999999999" raises OverflowException, which is not caught and leaves the constructor.
        /// </summary>
        private static int? ParseInt(string val)
        {
            int? value;
            if (string.IsNullOrEmpty(val))
            {
                value = null;
            }
            else
            {
                try
                {
                    value = int.Parse(val);
                }
                catch (FormatException)
                {
                    value = null;
                }
            }
            return value;
        }

        public string Title { get; set; }
        public string Body { get; set; }
        public int? AppointmentId { get; set; }
        public int? PatientId { get; set; }
        public string ChannelId { get; set; }
        public NotificationRedirection NotificationRedirection { get; set; }
    }
}

/*
 * Adds a phone number to a list after normalizing it with ToPhone. Blank or overlong input and
 * duplicates are skipped, and the number's type is chosen from its prefix.
 */
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Extensions;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Extensions
{
    public static class PhoneExtensions
    {
        public static void AddPhoneNumberWithType(this IList<PhoneNumber> phoneNumbers, string phone)
        {
            // Input of 21 characters or more is dropped before any normalizing.
            if (string.IsNullOrWhiteSpace(phone) || phone.Length >= 21)
                return;

            var phoneToken = phone.ToPhone();

            // Both sides are normalized before comparing, so differently formatted copies of one
            // number are not added twice.
            if (phoneNumbers.Any(x => x.Phone.ToPhone() == phoneToken))
                return;

            phone = phone.ToPhone();

            PhoneNumberType type;

            if (phone.StartsWith("06") || phone.StartsWith("07") || phone.StartsWith("336") || phone.StartsWith("337") ||
                phone.StartsWith("+336") || phone.StartsWith("+337") ||
                phone.StartsWith("00336") || phone.StartsWith("00337"))
            {
                type = PhoneNumberType.Mobile;
            }
            else
            {
                // A number without one of the listed prefixes becomes Main only when the list is
                // still empty; otherwise it becomes Other.
                if (!phoneNumbers.Any())
                {
                    type = PhoneNumberType.Main;
                }
                else
                {
                    type = PhoneNumberType.Other;
                }
            }


            // This check runs on the normalized text, so input that reduces to two characters or
            // fewer is dropped.
            if (phone.Length <= 2)
                return;

            phoneNumbers.Add(new PhoneNumber { Phone = phone, PhoneNumberType = type });
        }
    }
}

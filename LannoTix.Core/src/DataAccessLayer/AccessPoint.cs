/*
 * Static lookup from ApiAccessPoint values to their relative API route strings, shared through one
 * read-only field.
 */
using System.Collections.Generic;

namespace LannoTix.Core.DataAccessLayer
{
    public class AccessPoint
    {
        public static readonly Dictionary<ApiAccessPoint, string> ApiName = new Dictionary<ApiAccessPoint, string>
        {
            {ApiAccessPoint.Error, "api/error"},
            {ApiAccessPoint.Contact, "api/contact"},
            {ApiAccessPoint.Account, "api/account"},
        };
    }
}

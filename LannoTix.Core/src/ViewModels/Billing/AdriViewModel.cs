/*
 * Declares an internal view model class whose only member, Request, takes no arguments and does
 * nothing.
 */
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace LannoTix.Core.ViewModels.Billing
{
    class AdriViewModel
    {
        public void Request() { }
        
    }
}

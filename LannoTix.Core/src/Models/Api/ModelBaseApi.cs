/*
 * Shared deletion flag, modification date and modifier for API models; derived classes must avoid
 * the keys id, lmd and mb.
 */
using System;
using LannoTix.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class ModelBaseApi : IModelBase
    {
        [JsonProperty(PropertyName = "id")]
        public bool IsDeleted { get; set; }

        [JsonProperty(PropertyName = "lmd")]
        public DateTime LastModificationDate { get; set; }

        [JsonProperty(PropertyName = "mb")]
        public string ModifiedBy { get; set; }

    }
}

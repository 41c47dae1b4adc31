/*
 * A resource holding settings as a key-to-value dictionary, which starts empty. The JsonProperty
 * Order values make Json.NET write Length (-2) before Settings (-1).
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalroRo.Models.API
{
    public class ApiSettingCollection : Resource
    {
        [JsonProperty(Order = -2)]
        public int Length { get; set; }

        [JsonProperty(Order = -1)]
        public Dictionary<String, String> Settings { get; set; } = new Dictionary<string, string>();

    }
}

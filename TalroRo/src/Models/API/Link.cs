/*
 * Describes a hypermedia link for JSON output. Json.NET writes Href, rel and Method in Order
 * values -4, -3, -2. Routing data is held alongside but never serialized.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace TalroRo.Models.API
{
    public class Link
    {
        public const string GetMethod = "GET";

        [JsonProperty(Order = -4)]
        public string Href { get; set; }

        [JsonProperty(Order = -3, PropertyName = "rel", NullValueHandling = NullValueHandling.Ignore)]
        public string[] Relations { get; set; }

        /// <summary>
        /// With DefaultValueHandling.Ignore and a DefaultValue of "GET", a GET method is left out
        /// of the JSON. Only other methods, such as "POST", appear.
        /// </summary>
        [JsonProperty(Order = -2, DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(GetMethod)]
        public string Method { get; set; }

        /// <summary>
        /// JsonIgnore keeps RouteName and RouteValues out of the output; they exist only for code
        /// that builds the Href.
        /// </summary>
        [JsonIgnore]
        public string RouteName { get; set; }

        [JsonIgnore]
        public object RouteValues { get; set; }

        /// <summary>
        /// Leaves Href null and Relations null. Because null is ignored, rel is omitted, and Method
        /// is GET, so it is omitted as well.
        /// </summary>
        public static Link To(string routeName, object routeValues = null)
        {
            return new Link { RouteName = routeName, RouteValues = routeValues, Method = Link.GetMethod, Relations = null };
        }
    }
}

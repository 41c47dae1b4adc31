/*
 * Base for API resources: holds a link and the local time of construction.
 */
using System;

namespace TalroRo.Models.API
{
    public abstract class Resource
    {
        public string Href { get; set; }

        public DateTime GeneratedAt { get; set; }

        public Resource()
        {
            this.GeneratedAt = System.DateTime.Now;
        }
    }
}

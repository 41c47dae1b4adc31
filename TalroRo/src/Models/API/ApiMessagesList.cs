/*
 * A list of message strings whose constructor always creates an empty list, so Items starts
 * non-null.
 */
using System;
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public class ApiMessagesList : IApiItemsList<String>
    {
        public List<String> Items { get; set; }

        public ApiMessagesList()
        {
            this.Items = new List<string>();
        }
    }
}

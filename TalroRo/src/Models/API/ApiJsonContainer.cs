/*
 * Wraps items with the sending device's data and a timestamp. Items has no initializer, so it
 * stays null until assigned.
 */
using TalroRo.Models.API;
using System;
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public class ApiJsonContainer<T>
    {
        public DeviceData DeviceData { get; set; }
        public List<T> Items { get; set; }
        public DateTime Timestamp { get; set; }

    }
}

/*
 * A resource carrying an item list and a Length. Items starts empty, and Length is set separately,
 * not derived from it.
 */
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public class ApiJsonCollection<T> : Resource, IApiItemsList<T>
    {
        public int Length { get; set; }

        public List<T> Items { get; set; } = new List<T>();
    }
}

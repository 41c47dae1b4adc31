/*
 * Contract for types exposing a settable item list, implemented by ApiJsonCollection and
 * ApiMessagesList.
 */
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public interface IApiItemsList<T>
    {
        List<T> Items { get; set; }
    }
}

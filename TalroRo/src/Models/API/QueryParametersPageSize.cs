/*
 * Holds the page number and a page size limited to 0 through 10000, with 1000 as the default.
 */
using System;

namespace TalroRo.Models.API
{
    public class QueryParametersPageSize
    {
        const int _maxSize = 10000;

        public int Page { get; set; }
        private int _size = 1000;
        public int Size
        {
            get => _size;
            // A negative value becomes 1, zero stays 0, and anything above 10000 is capped. For
            // example, 25000 gives 10000 and -5 gives 1.
            set => _size = value >= 0 ? Math.Min(_maxSize, value) : 1;
        }

    }
}

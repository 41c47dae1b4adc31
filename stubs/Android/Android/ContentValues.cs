// Stand-in for Mono.Android's Android.Content.ContentValues: the column values of a row to insert.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.Content
{
    /// <summary>
    /// Values are kept in a list, and the size argument is ignored, where Android only uses it to
    /// presize its map.
    /// </summary>
    public sealed class ContentValues : Java.Lang.Object
    {
        internal readonly List<KeyValuePair<string, object>> Values = new List<KeyValuePair<string, object>>();

        public ContentValues() { }

        public ContentValues(int size) { }

        public void Put(string key, string value) => Set(key, value);

        public void Put(string key, int value) => Set(key, value);

        public void Put(string key, long value) => Set(key, value);

        public void Put(string key, double value) => Set(key, value);

        public void PutNull(string key) => Set(key, null);

        void Set(string key, object value)
        {
            Values.RemoveAll(v => v.Key == key);
            Values.Add(new KeyValuePair<string, object>(key, value));
        }

        public override string ToString() =>
            string.Join(" ", Values.Select(v => v.Key + "=" + (v.Value == null ? "null" : Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
    }
}

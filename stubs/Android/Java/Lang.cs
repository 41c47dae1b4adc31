// Stand-in for Mono.Android's Java.Lang.Object, Throwable and Exception: plain .NET objects and
// exceptions, with PrintStackTrace writing to the error stream as Java does.
using System;

namespace Java.Lang
{
    public class Object
    {
        // What a Java boxed value wraps when .NET code converts a string into a Java.Lang.Object.
        readonly object value;

        public Object() { }

        Object(object value) { this.value = value; }

        public static implicit operator Object(string value) => value == null ? null : new Object(value);

        public override string ToString() => value?.ToString() ?? base.ToString();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }

        public Throwable(string message) : base(message) { }

        public void PrintStackTrace() => Console.Error.WriteLine(ToString());
    }

    public class Exception : Throwable
    {
        public Exception() { }

        public Exception(string message) : base(message) { }
    }
}

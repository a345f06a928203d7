// Stand-in for the Java interop types of Mono.Android (Java.Lang, Java.Util.Regex, Android.Runtime).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Java.Lang
{
    public interface ICharSequence : IEnumerable<char>, Android.Runtime.IJavaObject
    {
        int Length();
    }

    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        internal object Value;

        public Object()
        {
        }

        internal Object(object value)
        {
            Value = value;
        }

        /// <summary>
        /// Always IntPtr.Zero in this stub, so no object here is tied to a Java peer; in
        /// Mono.Android the handle is the JNI reference of the peer.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        /// <summary>
        /// Does nothing here, while Mono.Android's Dispose releases the peer's JNI reference.
        /// </summary>
        public void Dispose()
        {
        }

        public override string ToString() => Value != null ? Value.ToString() : base.ToString();

        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static implicit operator Object(double value) => new Object(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static explicit operator int(Object value) => Convert.ToInt32(value.Value);
        public static explicit operator long(Object value) => Convert.ToInt64(value.Value);
        public static explicit operator bool(Object value) => (bool)value.Value;
        public static explicit operator string(Object value) => value?.ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string text;

        public String(string text) : base(text)
        {
            this.text = text ?? "";
        }

        public int Length() => text.Length;

        public override string ToString() => text;

        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
    }

    public interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        readonly Action action;

        public Runnable(Action handler)
        {
            action = handler;
        }

        public void Run() => action();
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        readonly string pattern;

        Pattern(string pattern)
        {
            this.pattern = pattern;
        }

        public static Pattern Compile(string regex) => new Pattern(regex);

        public Matcher Matcher(string input) => new Matcher(pattern, input ?? "");
    }

    public sealed class Matcher : Java.Lang.Object
    {
        readonly string pattern;
        readonly string input;

        internal Matcher(string pattern, string input)
        {
            this.pattern = pattern;
            this.input = input;
        }

        public bool Matches() => System.Text.RegularExpressions.Regex.IsMatch(input, "^(?:" + pattern + ")$", RegexOptions.CultureInvariant);

        /// <summary>
        /// Java's find() scans on from the end of the last match, so repeated calls step through
        /// the matches; here each call only asks whether the pattern occurs anywhere, so it gives
        /// the same answer every time.
        /// </summary>
        public bool Find() => System.Text.RegularExpressions.Regex.IsMatch(input, pattern, RegexOptions.CultureInvariant);
    }
}

namespace Java.Security
{
    public abstract class MessageDigest : Java.Lang.Object
    {
        public static MessageDigest GetInstance(string algorithm) => new Hashing(algorithm);

        public abstract void Update(byte[] input);

        public abstract byte[] Digest();

        sealed class Hashing : MessageDigest
        {
            readonly System.Security.Cryptography.IncrementalHash hash;

            public Hashing(string algorithm)
            {
                hash = System.Security.Cryptography.IncrementalHash.CreateHash(new System.Security.Cryptography.HashAlgorithmName(algorithm.Replace("-", "").ToUpperInvariant()));
            }

            public override void Update(byte[] input) => hash.AppendData(input);

            public override byte[] Digest() => hash.GetHashAndReset();
        }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

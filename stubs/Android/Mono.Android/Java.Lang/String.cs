// Stand-in for the Android host (Mono.Android): java.lang.String and CharSequence.
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/CharSequence")]
    public interface ICharSequence : IEnumerable<char>, IJavaObject
    {
        char CharAt(int index);

        int Length();

        ICharSequence SubSequenceFormatted(int start, int end);

        string ToString();
    }

    [Register("java/lang/String")]
    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value) => _value = value ?? string.Empty;

        /// <summary>
        /// An index out of range throws IndexOutOfRangeException, not Java's
        /// StringIndexOutOfBoundsException.
        /// </summary>
        public char CharAt(int index) => _value[index];

        public int Length() => _value.Length;

        /// <summary>
        /// Bad bounds throw ArgumentOutOfRangeException here, where Java throws
        /// IndexOutOfBoundsException.
        /// </summary>
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class StringExtensions
    {
    }
}

namespace Android.Runtime
{
    public static class CharSequence
    {
    }
}

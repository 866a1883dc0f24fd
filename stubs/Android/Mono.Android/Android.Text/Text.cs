// Stand-in for the Android host (Mono.Android): Android.Text: styled text (spans kept over a string),
// editable text, text watchers and their event arguments, input filters and types (real values).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
    [Register("android/text/Spanned")]
    public interface ISpanned : ICharSequence
    {
        int GetSpanStart(Java.Lang.Object tag);

        int GetSpanEnd(Java.Lang.Object tag);

        Java.Lang.Object[] GetSpans(int start, int end, Class type);
    }

    [Register("android/text/Spannable")]
    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);

        void RemoveSpan(Java.Lang.Object what);
    }

    [Register("android/text/Editable")]
    public interface IEditable : ISpannable
    {
        IEditable Append(ICharSequence text);

        void Clear();

        IEditable Replace(int st, int en, ICharSequence text);
    }

    /// <summary>A string with spans (the common body of the Spannable* classes).</summary>
    public abstract class SpannableBase : Java.Lang.Object, ISpannable
    {
        private readonly List<(Java.Lang.Object what, int start, int end, SpanTypes flags)> _spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        protected SpannableBase(string text) => Text = text ?? string.Empty;

        protected string Text { get; set; }

        public char CharAt(int index) => Text[index];

        public int Length() => Text.Length;

        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(Text.Substring(start, end - start));

        public override string ToString() => Text;

        public IEnumerator<char> GetEnumerator() => Text.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Nothing checks the range here. Android throws IndexOutOfBoundsException when the
            // start comes after the end or the end goes past the text.
            RemoveSpan(what);
            _spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => _spans.RemoveAll(s => s.what == what);

        public int GetSpanStart(Java.Lang.Object tag) => _spans.FirstOrDefault(s => s.what == tag).what != null ? _spans.First(s => s.what == tag).start : -1;

        public int GetSpanEnd(Java.Lang.Object tag) => _spans.FirstOrDefault(s => s.what == tag).what != null ? _spans.First(s => s.what == tag).end : -1;

        public Java.Lang.Object[] GetSpans(int start, int end, Class type) =>
            _spans.Where(s => s.start <= end && s.end >= start && (type == null || type.Type.IsInstanceOfType(s.what))).Select(s => s.what).ToArray();

        protected void CopySpansFrom(SpannableBase source) => _spans.AddRange(source._spans);

        protected void ShiftSpans(int at, int delta)
        {
            for (var i = 0; i < _spans.Count; i++)
            {
                var span = _spans[i];
                _spans[i] = (span.what, span.start >= at ? span.start + delta : span.start, span.end >= at ? span.end + delta : span.end, span.flags);
            }
        }
    }

    [Register("android/text/SpannableString")]
    public class SpannableString : SpannableBase
    {
        public SpannableString(string source) : base(source)
        {
        }

        /// <summary>Keeps the text and the spans of the source.</summary>
        public SpannableString(ICharSequence source) : base(source?.ToString())
        {
            if (source is SpannableBase spanned)
                CopySpansFrom(spanned);
        }

        public static SpannableString ValueOf(ICharSequence source) => source as SpannableString ?? new SpannableString(source);

        public static SpannableString ValueOf(string source) => new SpannableString(source);
    }

    [Register("android/text/SpannableStringBuilder")]
    public class SpannableStringBuilder : SpannableBase, IEditable
    {
        public SpannableStringBuilder() : base(string.Empty)
        {
        }

        public SpannableStringBuilder(string text) : base(text)
        {
        }

        /// <summary>Keeps the text and the spans of the source.</summary>
        public SpannableStringBuilder(ICharSequence text) : base(text?.ToString())
        {
            if (text is SpannableBase spanned)
                CopySpansFrom(spanned);
        }

        public SpannableStringBuilder Append(string text)
        {
            Text += text;
            return this;
        }

        /// <summary>
        /// The appended text's spans are dropped here because only its string is used. Android
        /// copies them along with the text.
        /// </summary>
        public IEditable Append(ICharSequence text) => Append(text?.ToString());

        public SpannableStringBuilder Append(ICharSequence text, Java.Lang.Object what, SpanTypes flags)
        {
            var start = Text.Length;
            Append(text?.ToString());
            SetSpan(what, start, Text.Length, flags);
            return this;
        }

        public SpannableStringBuilder Append(string text, Java.Lang.Object what, SpanTypes flags) => Append(new Java.Lang.String(text), what, flags);

        /// <summary>
        /// The spans keep their old offsets here. In Android, clearing the text also moves or
        /// removes its spans.
        /// </summary>
        public void Clear() => Text = string.Empty;

        public IEditable Replace(int st, int en, ICharSequence text)
        {
            var value = text?.ToString() ?? string.Empty;
            Text = Text.Substring(0, st) + value + Text.Substring(en);
            ShiftSpans(en, value.Length - (en - st));
            return this;
        }

        public SpannableStringBuilder Insert(int where, string text)
        {
            Replace(where, where, new Java.Lang.String(text));
            return this;
        }
    }

    [Flags]
    public enum SpanTypes
    {
        Composing = 256,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        MarkMark = 17,
        MarkPoint = 18,
        PointMark = 33,
        PointPoint = 34,
        Paragraph = 51,
    }

    [Register("android/text/TextWatcher")]
    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);

        void BeforeTextChanged(ICharSequence s, int start, int count, int after);

        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) => Editable = editable;

        public IEditable Editable { get; }
    }

    [Register("android/text/InputFilter")]
    public interface IInputFilter : IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    [Register("android/text/InputFilter$LengthFilter")]
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) => Max = max;

        public int Max { get; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
                return new Java.Lang.String(string.Empty);
            if (keep >= end - start)
                return null;
            // Android steps back one character here rather than split a surrogate pair. This stub
            // may cut one in half.
            return source.SubSequenceFormatted(start, start + keep);
        }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        DatetimeVariationNormal = 0,
        DatetimeVariationDate = 16,
        DatetimeVariationTime = 32,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        NumberVariationPassword = 16,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagAutoCorrect = 32768,
        TextFlagAutoComplete = 65536,
        TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
        TextVariationUri = 16,
        TextVariationEmailAddress = 32,
        TextVariationPersonName = 96,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        MaskClass = 15,
        MaskVariation = 4080,
        MaskFlags = 16773120,
    }

    [Register("android/text/Selection")]
    public static class Selection
    {
        /// <summary>
        /// Leaves the text as it is here. Android removes its selection spans.
        /// </summary>
        public static void RemoveSelection(ISpannable text)
        {
        }

        /// <summary>
        /// Leaves the text as it is here. Android sets its selection start and end spans to the
        /// index.
        /// </summary>
        public static void SetSelection(ISpannable text, int index)
        {
        }
    }

    [Register("android/text/TextUtils")]
    public static class TextUtils
    {

        [Register("android/text/TextUtils$TruncateAt")]
        public sealed class TruncateAt : Java.Lang.Object
        {
            public static TruncateAt End { get; } = new TruncateAt();
            public static TruncateAt Start { get; } = new TruncateAt();
            public static TruncateAt Middle { get; } = new TruncateAt();
        }
    }

    [Register("android/text/TextPaint")]
    public class TextPaint : Android.Graphics.Paint
    {
        public bool UnderlineText { get; set; }

        public int UnderlineColor { get; set; }

        public int BgColor { get; set; }
    }

    /// <summary>Text laid out in lines: here one line per '\n'-separated line, as wide as its characters.</summary>
    [Register("android/text/Layout")]
    public class Layout : Java.Lang.Object
    {
        private readonly string[] _lines;
        private readonly float _charWidth;

        internal Layout(string text, float charWidth)
        {
            _lines = (text ?? string.Empty).Split('\n');
            _charWidth = charWidth;
        }

        public int LineCount => _lines.Length;

        public float GetLineMax(int line) => _lines[line].Length * _charWidth;

        public int GetLineStart(int line) => _lines.Take(line).Sum(l => l.Length + 1);

        public int GetLineForOffset(int offset)
        {
            var line = 0;
            while (line < _lines.Length - 1 && GetLineStart(line + 1) <= offset)
                line++;
            return line;
        }

        public float GetPrimaryHorizontal(int offset) => (offset - GetLineStart(GetLineForOffset(offset))) * _charWidth;

        public int GetLineTop(int line) => (int)(line * _charWidth * 2.4f);

        public int GetLineForVertical(int vertical) => System.Math.Max(0, System.Math.Min(_lines.Length - 1, (int)(vertical / (_charWidth * 2.4f))));

        public int GetOffsetForHorizontal(int line, float horiz) => GetLineStart(line) + System.Math.Max(0, System.Math.Min(_lines[line].Length, (int)(horiz / _charWidth)));
    }

    [Register("android/text/Html")]
    public class Html : Java.Lang.Object
    {
        public const int FromHtmlModeLegacy = 0;

        /// <summary>The text with its tags dropped and its entities decoded, line breaks kept; each link
        /// (a href) becomes a URLSpan over its text.</summary>
        public static ISpanned FromHtml(string source, int flags)
        {
            var text = new System.Text.StringBuilder();
            var links = new List<(string url, int start, int end)>();
            var at = 0;
            source ??= string.Empty;
            foreach (System.Text.RegularExpressions.Match link in HtmlText.Links.Matches(source))
            {
                text.Append(HtmlText.ToPlainPart(source.Substring(at, link.Index - at)));
                var start = text.Length;
                text.Append(HtmlText.ToPlainPart(link.Groups[2].Value));
                links.Add((System.Net.WebUtility.HtmlDecode(link.Groups[1].Value), start, text.Length));
                at = link.Index + link.Length;
            }
            text.Append(HtmlText.ToPlainPart(source.Substring(at)));
            var plain = text.ToString().TrimEnd('\n');
            // Only links get spans here, and the flags are not read. Android's fromHtml also turns
            // tags such as b, i and font into style spans, and its flags set how blocks are
            // separated.
            var result = new SpannableString(plain);
            foreach (var (url, start, end) in links)
                if (start < plain.Length)
                    result.SetSpan(new Android.Text.Style.URLSpan(url), start, System.Math.Min(end, plain.Length), SpanTypes.ExclusiveExclusive);
            return result;
        }

        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlModeLegacy);
    }

    internal static class HtmlText
    {
        public static readonly System.Text.RegularExpressions.Regex Links = new System.Text.RegularExpressions.Regex(
            @"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a\s*>",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

        public static string ToPlainPart(string source)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            var text = System.Text.RegularExpressions.Regex.Replace(source, @"<br\s*/?>|</p>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", string.Empty);
            return System.Net.WebUtility.HtmlDecode(text);
        }
    }
}

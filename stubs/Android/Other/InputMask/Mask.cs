// Part of the InputMask replacement (see MaskedTextChangedListener.cs): a parsed mask and its formatting.
using System.Collections.Generic;
using System.Text;

namespace InputMask
{
    internal sealed class Mask
    {
        private readonly List<Element> _elements = new List<Element>();

        public Mask(string format)
        {
            var inSlots = false;
            var inFixed = false;
            for (var i = 0; i < format.Length; i++)
            {
                var c = format[i];
                if (c == '\\' && i + 1 < format.Length)
                {
                    _elements.Add(Element.Literal(format[++i], inFixed));
                    continue;
                }
                switch (c)
                {
                    case '[':
                        inSlots = true;
                        continue;
                    case ']':
                        inSlots = false;
                        continue;
                    case '{':
                        inFixed = true;
                        continue;
                    case '}':
                        inFixed = false;
                        continue;
                }
                if (inSlots)
                {
                    // The ellipsis is dropped, so the slot before it takes one character. In the
                    // InputMask library it repeats that slot for any length.
                    if (c != '…')
                        _elements.Add(Element.Slot(c));
                }
                else
                {
                    _elements.Add(Element.Literal(c, inFixed));
                }
            }
        }

        public Result Apply(string text, bool autocomplete)
        {
            var formatted = new StringBuilder();
            var extracted = new StringBuilder();
            var complete = true;
            var input = 0;
            var appending = true;
            foreach (var element in _elements)
            {
                if (input >= text.Length)
                {
                    if (element.IsSlot)
                    {
                        appending = false;
                        if (!element.Optional)
                            complete = false;
                    }
                    else if (appending && autocomplete)
                    {
                        formatted.Append(element.Character);
                        if (element.Extracted)
                            extracted.Append(element.Character);
                    }
                    continue;
                }
                if (!element.IsSlot)
                {
                    formatted.Append(element.Character);
                    if (element.Extracted)
                        extracted.Append(element.Character);
                    if (text[input] == element.Character)
                        input++;
                    continue;
                }
                while (input < text.Length && !element.Accepts(text[input]) && !element.Optional)
                    input++;
                if (input < text.Length && element.Accepts(text[input]))
                {
                    formatted.Append(text[input]);
                    extracted.Append(text[input]);
                    input++;
                }
                else if (!element.Optional)
                {
                    complete = false;
                    appending = false;
                }
            }
            return new Result(formatted.ToString(), extracted.ToString(), complete);
        }

        internal sealed class Result
        {
            public Result(string formatted, string extracted, bool complete)
            {
                Formatted = formatted;
                Extracted = extracted;
                Complete = complete;
            }

            public string Formatted { get; }

            public string Extracted { get; }

            public bool Complete { get; }
        }

        private sealed class Element
        {
            private char _kind;

            public bool IsSlot { get; private set; }

            public bool Optional { get; private set; }

            public bool Extracted { get; private set; }

            public char Character { get; private set; }

            public static Element Slot(char kind) => new Element
            {
                IsSlot = true,
                _kind = kind,
                Optional = kind == '9' || kind == 'a' || kind == '-',
            };

            public static Element Literal(char c, bool extracted) => new Element { Character = c, Extracted = extracted };

            public bool Accepts(char c) => _kind switch
            {
                '0' or '9' => char.IsDigit(c),
                'A' or 'a' => char.IsLetter(c),
                _ => char.IsLetterOrDigit(c),
            };
        }
    }
}

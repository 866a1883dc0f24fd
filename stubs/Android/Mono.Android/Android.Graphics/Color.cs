// Stand-in for the Android host (Mono.Android): Android.Graphics.Color, the ARGB colour struct of the
// binding.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;

        public Color(byte r, byte g, byte b) : this(r, g, b, 255)
        {
        }

        public Color(byte r, byte g, byte b, byte a) => _argb = a << 24 | r << 16 | g << 8 | b;

        public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b, 255)
        {
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public int ToArgb() => _argb;

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));

        /// <summary>
        /// Unlike Android, names such as "red" throw here. 3- and 4-digit forms are accepted by
        /// repeating each digit: #F80 gives 0xFF0000 | 0x8800 | 0xFF000000, which is #FFFF8800.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString) || colorString[0] != '#')
                throw new ArgumentException("Unknown color");
            var hex = colorString.Substring(1);
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
                throw new ArgumentException("Unknown color");
            switch (hex.Length)
            {
                case 3: value = 0xFF000000 | (value & 0xF00) * 0x1100 | (value & 0xF0) * 0x110 | (value & 0xF) * 0x11; break;
                case 4: value = (value & 0xF000) * 0x11000 | (value & 0xF00) * 0x1100 | (value & 0xF0) * 0x110 | (value & 0xF) * 0x11; break;
                case 6: value |= 0xFF000000; break;
                case 8: break;
                default: throw new ArgumentException("Unknown color");
            }
            return new Color(unchecked((int)value));
        }

        public static Color Rgb(int red, int green, int blue) => new Color((byte)red, (byte)green, (byte)blue);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((byte)red, (byte)green, (byte)blue, (byte)alpha);

        public static implicit operator int(Color color) => color._argb;

        public static bool operator ==(Color left, Color right) => left._argb == right._argb;

        public static bool operator !=(Color left, Color right) => left._argb != right._argb;

        public bool Equals(Color other) => other._argb == _argb;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => _argb;

        public override string ToString() => "#" + ((uint)_argb).ToString("X8");
    }
}

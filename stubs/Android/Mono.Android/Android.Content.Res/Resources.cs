// Stand-in for the Android host (Mono.Android): android.content.res.Resources and what it hands out:
// values come from the app's res/values files through ResourceTable, the display is a fixed phone screen.
using System;
using System.Globalization;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    [Register("android/content/res/Resources")]
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        public Theme NewTheme() => new Theme();

        /// <summary>Takes the font scale and the metrics' densities given.</summary>
        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            // Only the font scale and the two densities are copied in this stub. The rest of the
            // configuration and metrics is ignored, unlike Android, which applies all of it.
            if (config != null)
                Configuration.FontScale = config.FontScale;
            if (metrics != null)
            {
                DisplayMetrics.Density = metrics.Density;
                DisplayMetrics.ScaledDensity = metrics.ScaledDensity;
            }
        }

        public string GetResourceEntryName(int resid)
        {
            if (!ResourceTable.TryGetName(resid, out _, out var name))
                throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
            return name;
        }

        public string GetResourceName(int resid)
        {
            if (!ResourceTable.TryGetName(resid, out var type, out var name))
                throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
            // The package prefix is fixed in this stub. Android uses the package that defines the
            // resource, so a framework id would give "android:".
            return "lanmerio.android:" + type + "/" + name;
        }

        // The name may be "type/entry" (then its own type is taken), as on Android.
        public int GetIdentifier(string name, string defType, string defPackage) =>
            name.Contains('/') ? ResourceTable.ResolveReference("@" + name) : ResourceTable.GetId(defType, name);

        /// <summary>
        /// An id with no string value gives an empty string in this stub. Android throws
        /// Resources.NotFoundException instead.
        /// </summary>
        public string GetString(int id) => Value(id, "string") ?? string.Empty;

        public string GetString(int id, params Java.Lang.Object[] formatArgs) =>
            Java.Lang.StringFormat.Format(GetString(id), formatArgs);

        public Java.Lang.ICharSequence GetTextFormatted(int id) => new Java.Lang.String(GetString(id));

        public string GetText(int id) => GetString(id);

        /// <summary>
        /// An unknown id gives black in this stub, where Android throws NotFoundException. The
        /// theme argument is ignored.
        /// </summary>
        public Color GetColor(int id, Theme theme) => Color.ParseColor(Value(id, "color") ?? "#000000");

        public Color GetColor(int id) => GetColor(id, null);

        /// <summary>
        /// The result is always a single colour, so a selector file in res/color gives no per-state
        /// colours here. Android loads the state list from that file.
        /// </summary>
        public ColorStateList GetColorStateList(int id, Theme theme) => ColorStateList.ValueOf(GetColor(id, theme));

        /// <summary>
        /// Every id gives a drawable here, with no check that a drawable resource exists. Android
        /// throws NotFoundException for an unknown id.
        /// </summary>
        public Drawable GetDrawable(int id, Theme theme) => new ResourceDrawable(id);

        public Drawable GetDrawable(int id) => GetDrawable(id, null);

        /// <summary>
        /// An unknown id gives 0 in this stub, where Android throws.
        /// </summary>
        public float GetDimension(int id) => ParseDimension(Value(id, "dimen"), DisplayMetrics);

        /// <summary>
        /// In this stub, Math.Round rounds halves to even (2.5 gives 2), and 0.3 gives 0. Android
        /// rounds half up (2.5 gives 3) and gives at least 1 pixel for any non-zero value.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        /// <summary>
        /// A missing or unparsable value gives 0 here, or false for GetBoolean. Android throws
        /// NotFoundException.
        /// </summary>
        public int GetInteger(int id) => int.TryParse(Value(id, "integer"), out var value) ? value : 0;

        public bool GetBoolean(int id) => bool.TryParse(Value(id, "bool"), out var value) && value;

        private static string Value(int id, string type)
        {
            if (!ResourceTable.TryGetName(id, out var foundType, out var name))
                return null;
            return ResourceTable.GetValue(foundType ?? type, name);
        }

        internal static float ParseDimension(string text, DisplayMetrics metrics)
        {
            if (string.IsNullOrEmpty(text))
                return 0;
            text = text.Trim();
            var unit = text.TrimStart('-', '.', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            var number = text.Substring(0, text.Length - unit.Length);
            if (!float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return 0;
            // In this stub, px, pt, in, mm and any other unit all return the bare number. Android
            // converts pt, in and mm using the display's xdpi.
            switch (unit)
            {
                case "dp":
                case "dip":
                    return TypedValue.ApplyDimension(ComplexUnitType.Dip, value, metrics);
                case "sp":
                    return TypedValue.ApplyDimension(ComplexUnitType.Sp, value, metrics);
                default:
                    return value;
            }
        }

        [Register("android/content/res/Resources$Theme")]
        public sealed class Theme : Java.Lang.Object
        {
            /// <summary>
            /// Both overloads ignore the theme, and the default style attribute and resource. So a
            /// value comes only from the layout attributes, never from a style, unlike Android.
            /// </summary>
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, null, attrs);

            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(null, set, attrs);
        }

        [Register("android/content/res/Resources$NotFoundException")]
        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException()
            {
            }

            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    [Register("android/content/res/Configuration")]
    public sealed class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;

        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
    }

    [Register("android/content/res/AssetManager")]
    public sealed class AssetManager : Java.Lang.Object
    {
        /// <summary>Assets are the files under Assets/ beside the program.</summary>
        public System.IO.Stream Open(string fileName) =>
            System.IO.File.OpenRead(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName));

        public string[] List(string path)
        {
            var directory = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", path);
            return System.IO.Directory.Exists(directory)
                ? Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(directory), System.IO.Path.GetFileName)
                : Array.Empty<string>();
        }
    }

    [Register("android/content/res/ColorStateList")]
    public sealed class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Color color) => DefaultColor = color.ToArgb();

        /// <summary>
        /// The state sets are ignored and the last colour becomes the default. Android keeps the
        /// states and picks a colour per state.
        /// </summary>
        public ColorStateList(int[][] states, int[] colors) => DefaultColor = colors.Length > 0 ? colors[colors.Length - 1] : 0;

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(color);
    }

    /// <summary>
    /// Styled attributes of a view. A value is read from the view's layout attributes: the index's attr id
    /// is named through the app's Resource.Attribute map (or the framework's android: attrs) and looked up
    /// in the layout element; what the layout doesn't set gives the caller's default.
    /// </summary>
    [Register("android/content/res/TypedArray")]
    public sealed class TypedArray : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly IAttributeSet _set;
        private readonly int[] _attrs;

        internal TypedArray(Context context, IAttributeSet set, int[] attrs)
        {
            _context = context;
            _set = set;
            _attrs = attrs ?? Array.Empty<int>();
        }

        public int Length() => _attrs.Length;

        private string Raw(int index)
        {
            if (_set == null || index < 0 || index >= _attrs.Length)
                return null;
            if (!ResourceTable.TryGetName(_attrs[index], out _, out var name))
                return null;
            return _set.GetAttributeValue(null, name);
        }

        public bool HasValue(int index) => Raw(index) != null;

        public string GetString(int index)
        {
            var raw = Raw(index);
            return raw != null && raw.StartsWith("@string/", StringComparison.Ordinal)
                ? ResourceTable.GetValue("string", raw.Substring("@string/".Length))
                : raw;
        }

        public string GetText(int index) => GetString(index);

        public Java.Lang.ICharSequence GetTextFormatted(int index) => GetString(index) is string text ? new Java.Lang.String(text) : null;

        public bool GetBoolean(int index, bool defValue) => bool.TryParse(Raw(index), out var value) ? value : defValue;

        public int GetInt(int index, int defValue) => int.TryParse(Raw(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defValue;

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        public float GetFloat(int index, float defValue) => float.TryParse(Raw(index), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defValue;

        public Color GetColor(int index, Color defValue)
        {
            var raw = Raw(index);
            if (raw == null)
                return defValue;
            if (raw.StartsWith("@color/", StringComparison.Ordinal))
                raw = ResourceTable.GetValue("color", raw.Substring("@color/".Length));
            try
            {
                return raw == null ? defValue : Color.ParseColor(raw);
            }
            catch (ArgumentException)
            {
                return defValue;
            }
        }

        public Color GetColor(int index, int defValue) => GetColor(index, new Color(defValue));

        public float GetDimension(int index, float defValue)
        {
            var raw = Raw(index);
            if (raw == null)
                return defValue;
            if (raw.StartsWith("@dimen/", StringComparison.Ordinal))
                raw = ResourceTable.GetValue("dimen", raw.Substring("@dimen/".Length));
            return Resources.ParseDimension(raw, Resources.System.DisplayMetrics);
        }

        public int GetDimensionPixelSize(int index, int defValue) => HasValue(index) ? (int)Math.Round(GetDimension(index, defValue)) : defValue;

        public int GetResourceId(int index, int defValue)
        {
            var id = ResourceTable.ResolveReference(Raw(index));
            return id != 0 ? id : defValue;
        }

        public Drawable GetDrawable(int index)
        {
            var id = GetResourceId(index, 0);
            return id == 0 ? null : new ResourceDrawable(id);
        }

        /// <summary>
        /// Recycle does nothing in this stub, so the array stays usable afterwards. Android returns
        /// it to a pool.
        /// </summary>
        public void Recycle()
        {
        }
    }
}

// Stand-in for the Android host (Mono.Android): java.lang.reflect.Method, Field and AccessibleObject, over
// .NET reflection on the peer's own class.
using Android.Runtime;

namespace Java.Lang.Reflect
{
    [Register("java/lang/reflect/AccessibleObject")]
    public class AccessibleObject : Java.Lang.Object
    {
        public bool Accessible { get; set; }
    }

    [Register("java/lang/reflect/Field")]
    public sealed class Field : AccessibleObject
    {
        internal Field(System.Reflection.FieldInfo field) => Info = field;

        internal System.Reflection.FieldInfo Info { get; }

        public string Name => Info.Name;

        /// <summary>
        /// Java boxes every primitive; here a double, short, char or byte field throws.
        /// </summary>
        public Java.Lang.Object Get(Java.Lang.Object @object)
        {
            var value = Info.GetValue(@object);
            return value switch
            {
                null => null,
                Java.Lang.Object javaObject => javaObject,
                string text => new Java.Lang.String(text),
                int number => new Java.Lang.Integer(number),
                long number => new Java.Lang.Long(number),
                bool flag => new Java.Lang.Boolean(flag),
                float number => new Java.Lang.Float(number),
                _ => throw new Java.Lang.IllegalArgumentException($"field {Info.Name} holds a {value.GetType().Name}, not a Java object"),
            };
        }
    }

    [Register("java/lang/reflect/Method")]
    public sealed class Method : AccessibleObject
    {
        internal Method(System.Reflection.MethodInfo method) => Info = method;

        internal System.Reflection.MethodInfo Info { get; }

        public string Name => Info.Name;

        /// <summary>
        /// An int or other non-Java.Lang.Object result gives null here; Java boxes it.
        /// </summary>
        public Java.Lang.Object Invoke(Java.Lang.Object receiver, params Java.Lang.Object[] args) =>
            Info.Invoke(receiver, args) as Java.Lang.Object;
    }
}

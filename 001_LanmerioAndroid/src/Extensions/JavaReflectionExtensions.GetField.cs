using Java.Lang.Reflect;

namespace Lanmerio.Android.Extensions {

    public static partial class JavaReflectionExtensions {

        /// <summary>
        /// Reads a field declared on the runtime class itself, private ones included; throws when
        /// there is no such field or its value is not a T.
        /// </summary>
        public static T GetField<T>(this Java.Lang.Object javaObject, string fieldName) {
            Field field = javaObject.Class.GetDeclaredField(fieldName);
            field.Accessible = true;
            return (T)(object)field.Get(javaObject);
        }
    }
}

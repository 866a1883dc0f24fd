/*
 * Reaches Java members through reflection. GetMethod finds a method declared on the object's
 * runtime class and makes it accessible. The Safe variants catch any exception, returning false
 * with a default out value.
 */
using Java.Lang.Reflect;

namespace Lanmerio.Android.Extensions {

    public static partial class JavaReflectionExtensions {

        /// <summary>
        /// GetDeclaredMethod matches only methods declared on this exact class, not inherited ones.
        /// Setting Accessible lets private methods be invoked.
        /// </summary>
        public static Method GetMethod(this Java.Lang.Object javaObject,
            string methodName, params Java.Lang.Class[] parameterTypes) {
            Method method = javaObject.Class
                .GetDeclaredMethod(methodName, parameterTypes);
            method.Accessible = true;
            return method;
        }

        public static bool GetFieldSafe<T>
            (this Java.Lang.Object javaObject, string fieldName, out T result) {
            result = default;
            try {
                result = GetField<T>(javaObject, fieldName);
                return true;
            } catch {
                // ignored
            }

            return false;
        }

        public static bool GetMethodSafe
            (this Java.Lang.Object javaObject, string methodName, Java.Lang.Class[] parameterTypes,
                out Method result) {
            result = default;
            try {
                result = javaObject.GetMethod(methodName, parameterTypes);
                return true;
            } catch {
                // ignored
            }

            return false;
        }
    }
}

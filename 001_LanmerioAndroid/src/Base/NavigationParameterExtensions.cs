using Android.OS;
using Android.Util;
using AndroidX.Fragment.App;
using Lanmerio.Common.Common;
using Newtonsoft.Json;
using System;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Расширения для передачи параметров при навигации от фрагмента к фрагменту
    /// </summary>
    internal static class NavigationParameterExtensions 
    {
        private const string NAV_PARAM_KEY = "NavigationParameter";

        /// <summary>
        /// Сериализовать параметр в <see cref="Bundle"/> для последующей передачи навигации
        /// </summary>
        public static Bundle ToNavBundle<T>(this T parameter, Bundle existingBindle = null)
        {
            var bundle = existingBindle ?? new Bundle();
            var serialized = JsonConvert.SerializeObject(parameter);
            bundle.PutString(NAV_PARAM_KEY, serialized);
            return bundle;
        }

        /// <summary>
        /// Получить параметр навигации
        /// </summary>
        public static T NavParam<T>(this Fragment fragment) where T : class
        {
            // The value comes from the JSON string stored by ToNavBundle under the same key.
            var serialized = fragment.Arguments?.GetString(NAV_PARAM_KEY);
            
            if (serialized == null)
            {
                // В зависимости от реализации, при навигации могут создаваться новые 
                // фрагменты или переиспользоваться уже существующие, в частности
                // в навигации для BottomNavigationView.
                // 
                // Для того чтобы избежать крашей в случае если при навигации не может быть
                // получен параметр, проверяем и возвращаем значение по умолчанию.
                return default;
            }
            
            // The parameter is rebuilt by deserialising, so it is a new object, not the instance
            // that was passed in.
            return JsonConvert.DeserializeObject<T>(serialized);
        }
        
        /// <summary>
        /// Получить обязательный и проверенный параметр навигации. Выбрасывает Exception если параметр не был получен.
        /// </summary>
        public static T RequireNavParam<T>(this Fragment fragment) where T : class
        {
            return fragment.NavParam<T>() ?? throw new InvalidOperationException($"Fragment {fragment} does not have navigation parameters.");
        }

        /// <inheritdoc cref="RequireNavParam{T}"/>
        public static BrokerToken RequireNavToken(this Fragment fragment)
        {
            return fragment.RequireNavParam<BrokerToken>();
        }
    }
}

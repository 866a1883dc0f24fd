using System;
using AndroidX.Lifecycle;
using Java.Interop;
using Java.Lang;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Расширения для сохранения данных между перезагрузками активти (например при изменении конфигурации)
    /// </summary>
    internal static class RetainExtensions
    {
        private static readonly ViewModelProvider.IFactory _viewModelInstanceFactory = new ViewModelProvider.NewInstanceFactory();
        
        /// <summary>
        /// Сохраняет ссылку на объект между изменениями конфигурации. Объект будет создан в первый раз. Для последующих конфигураций возвращается тот же объект.
        /// </summary>
        /// <param name="owner">Владелец жизненного цикла</param>
        /// <param name="key">Уникальный ключ для сохранения объекта</param>
        /// <param name="newValueFactory">Фабрике возвращающая новый экземпляр объекта</param>
        /// <param name="onClean">Действие вызывается при окончательном закрытии экрана, где был сохранен объект</param>
        /// <typeparam name="TOwner">Тип владельца жизненного цикла</typeparam>
        /// <typeparam name="T">Тип сохраняемого объекта</typeparam>
        /// <returns>Сохраненный объект</returns>
        internal static T Retain<TOwner, T>(this TOwner owner, string key, Func<T> newValueFactory, Action<T> onClean = null) where TOwner : IViewModelStoreOwner, ILifecycleOwner
        {
            // The retained values live in a ViewModel scoped to the owner's ViewModelStore, so
            // they survive configuration changes but not the final finish.
            var vmp = new ViewModelProvider(owner, _viewModelInstanceFactory);
            var retainerVm = vmp.Get(Class.FromType(typeof(RetainerViewModel))).JavaCast<RetainerViewModel>();
            // The key is shared by all types under one owner. Reusing a key with a different T
            // makes the cast below throw.
            if (retainerVm.RetainedObjects.TryGetValue(key, out var existing))
            {
                var (existingValue, _) = existing;
                return (T) existingValue;
            }
            else
            {
                var newValue = newValueFactory();
                // onClean is captured together with the value and runs from
                // RetainerViewModel.OnCleared.
                retainerVm.RetainedObjects[key] = new Tuple<object, Action>(newValue, () =>
                {
                    onClean?.Invoke(newValue);
                });
                return newValue;
            }
        }
    }
}

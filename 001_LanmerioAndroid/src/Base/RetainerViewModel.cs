using AndroidX.Lifecycle;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Внутренняя модель представления для сохранения данных между изменениями конфигурации
    /// </summary>
    internal class RetainerViewModel : ViewModel
    {
        /// <inheritdoc/>
        protected override void OnCleared()
        {
            base.OnCleared();
            // The clean actions run only once the owner's store is cleared for good, not on
            // rotation.
            foreach (var (_, have) in RetainedObjects)
            {
                var (_, cleanAction) = have;
                cleanAction();
            }
            // The map is emptied afterwards so no cleared object stays referenced.
            RetainedObjects.Clear();
        }

        /// <summary>
        /// Сохраняемые объекты
        /// </summary>
        public IDictionary<string, Tuple<object, Action>> RetainedObjects { get; } = new Dictionary<string, Tuple<object, Action>>();
    }
}

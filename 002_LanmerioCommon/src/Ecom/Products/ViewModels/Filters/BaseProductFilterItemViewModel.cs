/*
 * Holds the shared state of one product filter entry in a filter list: a ProductFilter and an
 * observer, the filter's code and disabled flag, and the observer's open commands. Subclasses
 * decide how a selection is read, written, reset, copied and restored. They report changes through
 * RaiseFilterChanged, which passes the item itself to the observer's OnFilterChanged. Replacing
 * the filter through SetFilter refreshes every property derived from it. GetUsage and SetUsage let
 * a subclass export and re-import extra state tagged with the filter code; the base version
 * exports only the code and ignores anything passed back.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.Filters;

namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters
{
    /// <summary>
    /// Базовая модель фильтра товаров.
    /// </summary>
    public abstract class BaseProductFilterItemViewModel : ElementViewModel
    {
        #region Private Fields

        /// <summary>
        /// Shared with subclasses; ProductCheckFilterItemViewModel.Copy hands this same observer to
        /// the new item, so a copy reports to the same listener as its source.
        /// </summary>
        protected readonly IProductFilterObserver _observer;
        private ProductFilter _filter;

        #endregion

        #region Public Properties

        public ProductFilter Filter
        {
            get => _filter;
            private set
            {
                // Equals(object, object) accepts null on either side, so assigning the same or an
                // equal filter raises no notifications.
                if (Equals(_filter, value))
                    return;

                _filter = value;

                // Code and Disabled are computed from the filter, so they are announced together
                // with Filter itself.
                RaisePropertyChanged(nameof(Code));
                RaisePropertyChanged(nameof(Disabled));
                RaisePropertyChanged(nameof(Filter));
            }
        }

        public UICommand<ProductMultiCheckFilterItemViewModel> OpenMultiCheckCommand => _observer.OpenMultiCheckCommand;
        public UICommand<ProductRadioFilterItemViewModel> OpenRadioCheckCommand => _observer.OpenRadioCheckCommand;

        /// <summary>
        /// Reads through Filter, so it needs a non-null filter.
        /// </summary>
        public string Code => Filter.Code;

        /// <summary>
        /// A null Disabled value counts as enabled.
        /// </summary>
        public bool Disabled => Filter.Disabled ?? false;

        #endregion

        #region Constructor

        public BaseProductFilterItemViewModel(IProductFilterObserver observer,
            ProductFilter filter)
        {
            _observer = observer;
            Filter = filter;
        }

        /// <summary>
        /// Установить фильтр.
        /// </summary>
        /// <param name="filter">Фильтр.</param>
        public virtual void SetFilter(ProductFilter filter)
        {
            Filter = filter;
        }

        public void RaiseFilterChanged()
        {
            _observer.OnFilterChanged(this);
        }

        /// <summary>
        /// Возвратить отображение выбора пользователя в фильтрах.
        /// Человекочитаемый текст для меток фильтров.
        /// </summary>
        /// <returns>Выбор пользователя в фильтрах.</returns>
        public abstract Tuple<string, string> GetSelectedFilterText();

        /// <summary>
        /// Возвратить выбор пользователя в фильтрах.
        /// </summary>
        /// <returns>Выбор пользователя в фильтрах.</returns>
        public abstract Tuple<string, object> GetSelectedFilter();

        /// <summary>
        /// Установить выбранные значения.
        /// </summary>
        /// <param name="selectedValues">Выбранные значения.</param>
        public abstract void SetSelectedFilter(Tuple<string, object> selectedValues);

        public abstract void ResetFilter(bool raiseFilterChanged = false);

        /// <summary>
        /// Клонировать фильтр.
        /// </summary>
        public abstract BaseProductFilterItemViewModel Copy();

        public abstract void Restore(KeyValuePair<string, object> selectedFilter);

        /// <summary>
        /// Default usage that carries only the filter code, returned when a subclass keeps no extra
        /// state.
        /// </summary>
        private sealed class NoUsage : Usage
        {
            public NoUsage(string filterCode) : base(filterCode)
            {
            }
        }

        public abstract class Usage
        {
            /// <summary>
            /// The constructor is protected, so instances come only from derived classes such as
            /// NoUsage.
            /// </summary>
            protected Usage(string filterCode)
            {
                FilterCode = filterCode;
            }

            public string FilterCode { get; }
        }

        public virtual Usage GetUsage()
        {
            return new NoUsage(Filter.Code);
        }

        /// <summary>
        /// Does nothing by default, so a NoUsage or any other usage passed here is ignored.
        /// </summary>
        public virtual void SetUsage(Usage usage)
        {
        }

        #endregion
    }
}

/*
 * Models a single on/off product filter. Ticking it through IsChecked notifies the base observer.
 * The constructor and ResetFilter change the state without that notification, unless ResetFilter
 * is asked to raise it. The selection travels as a tuple keyed by the filter's URL or code with a
 * boolean value, and SetSelectedFilter, Restore and Copy all go through that form.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.ProducModels.Filters;

namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters
{
    /// <summary>
    /// Фильтр с галочкой.
    /// </summary>
    public class ProductCheckFilterItemViewModel : BaseProductFilterItemViewModel
    {
        #region Constants

        /// <summary>
        /// A filter with this code gets the fixed label text instead of the prefixed name.
        /// </summary>
        private const string PROMO_ONLY_CODE = "promo_only";
        private const string PROMO_ONLY_TEXT = "Только со скидкой";
        private const string TEXT_PREFIX = "Только ";

        #endregion

        #region Private Fields

        private string _title;
        private bool _isChecked;

        #endregion

        #region Public Properties

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                    return;

                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
                // Runs after the property notification and only when the value really changed, so
                // assigning the same value again does not re-notify the observer.
                RaiseFilterChanged();
            }
        }

        #endregion

        #region Constructor

        public ProductCheckFilterItemViewModel(IProductFilterObserver observer, ProductFilter filter) : base(observer, filter)
        {
            Title = Filter.Name;
            // Written to the field rather than the property, so building the item does not call
            // the observer.
            this._isChecked = false;
        }

        #endregion

        #region Public Methods

        public override Tuple<string, object> GetSelectedFilter()
        {
            // An unchecked filter contributes no selection, which callers receive as null.
            if (!IsChecked)
                return null;

            // Falls back to Code when Url is null; the value is always true here because the
            // unchecked case has already returned.
            return new Tuple<string, object>(Filter.Url ?? Filter.Code, IsChecked);
        }

        public override Tuple<string, string> GetSelectedFilterText()
        {
            // The label does not depend on IsChecked. For a filter named X whose code is not
            // promo_only, both items become TEXT_PREFIX followed by X.
            if (Filter.Code == PROMO_ONLY_CODE)
            {
                return Tuple.Create(PROMO_ONLY_TEXT, PROMO_ONLY_TEXT);
            }
            else
            {
                var text = TEXT_PREFIX + Filter.Name;
                return Tuple.Create(text, text);
            }
        }

        public override void SetSelectedFilter(Tuple<string, object> selectedValues)
        {
            if (selectedValues is null)
                return;

            // The key is not examined; any non-boolean value leaves the state unchanged.
            if (selectedValues.Item2 is bool isChecked)
                IsChecked = isChecked;
        }

        public override void Restore(KeyValuePair<string, object> selectedFilter)
        {
            SetSelectedFilter(new Tuple<string, object>(selectedFilter.Key, selectedFilter.Value));
        }


        public override void ResetFilter(bool raiseFilterChanged = false)
        {
            // Bypasses the IsChecked setter so the observer hears nothing unless
            // raiseFilterChanged is true, while bound views still get the property change.
            _isChecked = false;
            RaisePropertyChanged(nameof(IsChecked));
            if (raiseFilterChanged)
            {
                RaiseFilterChanged();
            }
        }

        public override BaseProductFilterItemViewModel Copy()
        {
            var filter = new ProductCheckFilterItemViewModel(_observer, Filter);
            // When the source is checked, setting the copy to true goes through IsChecked, so the
            // observer's OnFilterChanged receives the copy. An unchecked source yields null and
            // the copy stays unchecked.
            filter.SetSelectedFilter(GetSelectedFilter());

            return filter;
        }

        #endregion
    }
}

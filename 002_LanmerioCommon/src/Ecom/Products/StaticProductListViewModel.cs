/*
 * A screen that shows a fixed list of products handed in through Parameter, rather than loading
 * them. The constructor sets the title and an empty count. Start builds one item view model per
 * product through the injected factory, replaces the collection in one step and then sets the
 * count text. Navigation and dialogs are exposed as UICommands for the view layer to react to.
 * NavigateToDetails triggers the product command. The analytics screen names are derived from the
 * title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using DryIoc;

namespace Lanmerio.Common.Ecom.Products
{
    public class StaticProductListViewModel : ScreenViewModel, IYandexMetricaScreenViewModel
    {
        public UICommand<ProductDetailsViewModel.Parameter> NavigateToProductCommand { get; } = new ();

        public UICommand<ProductItemViewModel> ShowQtyDialogCommand { get; } = new ();
        
        public UICommand<ProductReviewsViewModel.Parameter> OpenReviewsCommand { get; } = new ();
        
        private readonly Parameter _parameter;
        /// <summary>
        /// Builds one tile view model per product. Start passes the base class's CloseDisposable as
        /// the second argument.
        /// </summary>
        private readonly Func<Product, ICollection<IDisposable>, ProductItemViewModel> _factory;
        
        private string _title;
        public string Title
        {
            get => _title;
            private set
            {
                // Skips notifying when the text is unchanged. TotalCount below follows the same
                // rule.
                if (string.Equals(_title, value))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public ObservableRangeCollection<ProductItemViewModel> Products { get; }

        private string _totalCount;
        public string TotalCount
        {
            get => _totalCount;
            private set
            {
                if (string.Equals(_totalCount, value))
                {
                    return;
                }
                _totalCount = value;
                RaisePropertyChanged(nameof(TotalCount));
            }
        }

        public StaticProductListViewModel(Parameter parameter, Func<Product, ICollection<IDisposable>, ProductItemViewModel> factory)
        {
            _parameter = parameter;
            _factory = factory;
            Title = _parameter.Title;
            TotalCount = string.Empty;
            // Stays empty until Start runs.
            Products = [];
        }

        public override async Task Start()
        {
            await base.Start();

            // The Select is lazy, so the factory runs once per product while ReplaceRange
            // enumerates it. Each call to Start rebuilds every tile.
            var modelsToAdd = _parameter.Products.Select(p => _factory(p, CloseDisposable));
            Products.ReplaceRange(modelsToAdd);

            // For example, 12 products give "12". The text stays empty until Start has run.
            TotalCount = Products.Count.ToString();
        }

        /// <summary>
        /// Both analytics names are the same string, built from the parameter's title.
        /// </summary>
        string IYandexMetricaScreenViewModel.ScreenNameForBaseEvents => $"Сollections_{_parameter.Title}";

        string IYandexMetricaScreenViewModel.ScreenName => $"Сollections_{_parameter.Title}";
        
        public void NavigateToDetails(ProductItemViewModel itemViewModel)
        {
            // Always opens the details screen with the Default case.
            var parameter = new ProductDetailsViewModel.Parameter(itemViewModel.Product, ProductDetailsViewModel.ForCase.Default);
            NavigateToProductCommand.Trigger(parameter);
        }

        public class Parameter
        {
            public string Title { get; }
            public IEnumerable<Product> Products { get; }
            /// <summary>
            /// Records where the list was opened from.
            /// </summary>
            public CameFrom From { get; }

            public Parameter(string title, IEnumerable<Product> products, CameFrom from)
            {
                Title = title;
                Products = products;
                From = from;
            }
        }

        public enum CameFrom
        {
            Unknown,
            RocketRetail
        }
    }
}

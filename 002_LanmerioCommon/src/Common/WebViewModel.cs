/*
 * Backs a screen that shows either a web page loaded by URL or supplied HTML content. Start picks
 * the source from the Parameter and signals the view through LoadUrlCommand or LoadContentCommand,
 * closing the screen when neither is set. HandleLink decides for a given link whether the page
 * follows it itself or the app routes it: to universal-link handling, to product details or to the
 * system browser.
 */
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.UniversalLinks;

namespace Lanmerio.Common.Common
{
    public class WebViewModel : ScreenViewModel
    {
        private readonly Parameter _parameter;
        private readonly IUniversalLinksService _universalLinksService;
        private string _url;
        private string _content;

        public UICommand CloseCommand { get; set; } = new UICommand();

        public UICommand<string> LoadUrlCommand { get; set; } = new UICommand<string>();

        public UICommand<string> LoadContentCommand { get; set; } = new UICommand<string>();

        public UICommand<ProductDetailsViewModel.Parameter> OpenProductDetailsCommand { get; set; } = new UICommand<ProductDetailsViewModel.Parameter>();

        public UICommand<string> OpenSystemBrowserCommand { get; set; } = new UICommand<string>();

        public string Title { get; private set; } = "";

        /// <summary>
        /// Url and Content raise change notifications only when the value actually changes.
        /// </summary>
        public string Url
        {
            get => _url;
            private set
            {
                if (_url == value)
                {
                    return;
                }

                _url = value;
                RaisePropertyChanged();
            }
        }

        public string Content
        {
            get => _content;
            private set
            {
                if (_content == value)
                {
                    return;
                }

                _content = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// IsNative means only HTML content was supplied and IsWebView means only a URL was; when
        /// both are set neither holds, and unmatched links go to the system browser.
        /// </summary>
        private bool IsNative => !string.IsNullOrEmpty(_parameter.Content) && string.IsNullOrEmpty(_parameter.Url);
        
        private bool IsWebView => !string.IsNullOrEmpty(_parameter.Url) && string.IsNullOrEmpty(_parameter.Content);

        public WebViewModel(Parameter parameter, IUniversalLinksService universalLinksService)
        {
            _parameter = parameter;
            _universalLinksService = universalLinksService;
        }

        public override async Task Start()
        {
            await base.Start();
            
            // Url takes priority, so a Parameter with both Url and Content loads the URL and never
            // sets Content.
            if (!string.IsNullOrEmpty(_parameter.Url))
            {
                Url = _parameter.Url;
                LoadUrlCommand.Trigger(_parameter.Url);
            }
            else if (!string.IsNullOrEmpty(_parameter.Content))
            {
                Content = _parameter.Content;
                LoadContentCommand.Trigger(_parameter.Content);
            }
            else
            {
                CloseCommand.Trigger();
            }
        }

        /// <summary>
        /// Returns false to let the web view follow the link itself and true when this method has
        /// already dispatched it. The checks run in order and the first match wins.
        /// </summary>
        public bool HandleLink(string url)
        {
            if (url == "about:blank")
            {
                return false;
            }
            if (_universalLinksService.ShouldHandleLink(url))
            {
                _universalLinksService.HandleLink(url);
                return true;
            }
            // The test is case-sensitive and requires .pdf at the very end, so a.PDF or a.pdf?x=1
            // falls through to the later checks.
            if (url.EndsWith(".pdf"))
            {
                OpenSystemBrowserCommand.Trigger(url);
                return true;
            }
            if (url.ContainsIgnoreCase("giftcards.example") || url.ContainsIgnoreCase("flippingbook.com"))
            {
                return false;
            }
            // The last path segment is taken as the product id, so .../product/12345 gives 12345.
            // A trailing slash yields an empty segment, and the link then goes on to the remaining
            // checks.
            if (url.ContainsIgnoreCase("shop.example/product"))
            {
                var productId = url.Split('/').LastOrDefault();
                if (!string.IsNullOrEmpty(productId))
                {
                    OpenProductDetailsCommand.Trigger(new ProductDetailsViewModel.Parameter(productId));
                    return true;
                }
            }
            if (IsNative)
            {
                OpenSystemBrowserCommand.Trigger(url);
                return true;
            }
            // A page loaded from a URL keeps its ordinary links inside the web view.
            if (IsWebView)
            {
                return false;
            }
            OpenSystemBrowserCommand.Trigger(url);
            return true;
        }

        public class Parameter
        {
            public string Content { get; set; }

            public string Url { get; set; } 
        }
    }
}

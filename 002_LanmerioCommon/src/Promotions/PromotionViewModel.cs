/*
 * Loads one promotion by id and exposes it to a page, usually a web view, along with routing for
 * links tapped inside it. Start awaits the admin context lookup. A failure becomes an error state
 * with a translated title and message. A PDF link on a non-webview promotion becomes
 * OnStartRedirectUrl with nothing else filled; otherwise the name, description, URL and kind are
 * copied into bindable properties. HandleLink decides per URL between universal links, the system
 * browser, an in-app link and product details, reporting its choices through debounced
 * observables.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.UniversalLinks;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Promotions;

public class PromotionViewModel : ScreenViewModel
{
    private readonly IAdminContext _adminContext;
    private readonly IEcomContext _ecomContext;
    private readonly DefaultErrorTranslator _errorTranslator;
    private readonly Parameter _parameter;
    private readonly IUniversalLinksService _universalLinksService;

    private readonly Subject<string> _openSystemBrowser = new();
    private readonly Subject<string> _openLink = new();
    private readonly Subject<ProductDetailsViewModel.Parameter> _openProductDetails = new();

    private VisualState _state;
    private Promotion? _promotion;
    private PromotionKind? _promotionKind;
    private string _errorTitle = string.Empty;
    private string _errorMessage = string.Empty;
    private string _title = "Акция";
    private string? _url;
    private string? _description;
    /// <summary>
    /// Starts empty rather than null, and gets a URL only when LoadPromotion finds a PDF promotion
    /// that is not shown as a webview.
    /// </summary>
    private string? _onStartRedirectUrl = string.Empty;

    public PromotionViewModel(IAdminContext adminContext, IEcomContext ecomContext, DefaultErrorTranslator defaultErrorTranslator, Parameter parameter,
        IUniversalLinksService universalLinksService)
    {
        _adminContext = adminContext;
        _ecomContext = ecomContext;
        _errorTranslator = defaultErrorTranslator;
        _parameter = parameter;
        _universalLinksService = universalLinksService;
    }

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorTitle
    {
        get => _errorTitle;
        private set
        {
            if (string.Equals(_errorTitle, value, StringComparison.Ordinal))
            {
                return;
            }

            _errorTitle = value;
            RaisePropertyChanged();
        }
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
            {
                return;
            }

            _errorMessage = value;
            RaisePropertyChanged();
        }
    }

    private Promotion? Promotion
    {
        get => _promotion;
        set
        {
            if (Equals(_promotion, value))
            {
                return;
            }

            _promotion = value;
            // IsDigitalCatalog is computed from Promotion, so its change must be announced here
            // too.
            RaisePropertyChanged(nameof(IsDigitalCatalog));
            RaisePropertyChanged();
        }
    }

    public PromotionKind? PromotionKind
    {
        get => _promotionKind;
        private set
        {
            if (_promotionKind == value)
            {
                return;
            }

            _promotionKind = value;
            RaisePropertyChanged();
        }
    }

    public string Title
    {
        get => _title;
        private set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
            {
                return;
            }

            _title = value;
            RaisePropertyChanged();
        }
    }

    public string? Url
    {
        get => _url;
        private set
        {
            if (string.Equals(_url, value, StringComparison.Ordinal))
            {
                return;
            }

            _url = value;
            RaisePropertyChanged();
        }
    }

    public string? Description
    {
        get => _description;
        private set
        {
            if (string.Equals(_description, value, StringComparison.Ordinal))
            {
                return;
            }

            _description = value;
            // DescriptionHtml is derived from Description and has no setter of its own.
            RaisePropertyChanged(nameof(DescriptionHtml));
            RaisePropertyChanged();
        }
    }

    public string? DescriptionHtml => Description == null ? null : HtmlConverter.WrapIntoHtml(Description);

    /// <summary>
    /// False when there is no promotion or no positions list.
    /// </summary>
    public bool IsDigitalCatalog => Promotion?.Positions?.Contains(Position.DigitalCatalog) == true;

    public string? OnStartRedirectUrl
    {
        get => _onStartRedirectUrl;
        private set
        {
            if (string.Equals(_onStartRedirectUrl, value, StringComparison.Ordinal))
            {
                return;
            }

            _onStartRedirectUrl = value;
            RaisePropertyChanged();
        }
    }

    public IObservable<string> OpenSystemBrowserCommand => _openSystemBrowser.Debounce();
    public IObservable<string> OpenLinkCommand => _openLink.Debounce();
    public IObservable<ProductDetailsViewModel.Parameter> OpenProductDetailsCommand => _openProductDetails.Debounce();

    public override async Task Start()
    {
        await base.Start();
        await LoadPromotion();
    }


    /// <summary>
    /// For webview promotions this is what leaves the initial state, since LoadPromotion sets
    /// Default only for other kinds.
    /// </summary>
    public void OnPageLoad()
    {
        State = VisualState.Default;
    }

    /// <summary>
    /// Checks run in a fixed order and the first match wins. True means the link was taken over
    /// here, and false means it was left to the page; about:blank always returns false.
    /// </summary>
    public bool HandleLink(string? url)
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

        // PDFs are sent to the system browser whatever the promotion kind.
        if (url.EndsWith(".pdf"))
        {
            _openSystemBrowser.OnNext(url);
            return true;
        }

        // Links to these two hosts are opened in-app through OpenLinkCommand, yet false is still
        // returned.
        if (url.ContainsIgnoreCase("gifts.shop.example") || url.ContainsIgnoreCase("flippingbook.com"))
        {
            _openLink.OnNext(url);
            return false;
        }

        if (url.ContainsIgnoreCase("shop.example/product"))
        {
            var number = url.Replace("https", "").Replace("http", "").Replace("://www.shop.example/product/", "");
            var slashIndex = number.IndexOf("/");
            if (slashIndex >= 0)
            {
                number = number.Substring(0, slashIndex);
            }

            // If nothing remains, the link falls through to the kind-based rules below.
            if (!string.IsNullOrEmpty(number))
            {
                _openProductDetails.OnNext(new ProductDetailsViewModel.Parameter(number));
                return true;
            }
        }

        // Native promotions send any remaining link to the system browser, and webview ones keep
        // it in the page. With no kind set yet, it goes to the browser.
        if (PromotionKind is AdminTool.PromotionKind.Native)
        {
            _openSystemBrowser.OnNext(url);
            return true;
        }

        if (PromotionKind.GetValueOrDefault() == AdminTool.PromotionKind.Webview)
        {
            return false;
        }

        _openSystemBrowser.OnNext(url);

        return true;
    }

    private async Task LoadPromotion()
    {
        // This is awaited during Start, so the properties are filled only after the base start has
        // finished.
        var result = await _adminContext.Promotion(_parameter.PromotionId);
        if (result.IsFailure)
        {
            State = VisualState.Error;

            var errorMessage = _errorTranslator.Translate(result.Error);
            ErrorTitle = errorMessage.Item1;
            ErrorMessage = errorMessage.Item2;

            return;
        }

        Promotion = result.Value;

        // A PDF on a non-webview promotion is redirected at start, and the return leaves Title,
        // Description, Url and State untouched.
        if (result.Value.Url?.EndsWith(".pdf") == true && Promotion.PromotionKind != AdminTool.PromotionKind.Webview)
        {
            OnStartRedirectUrl = result.Value.Url;
            return;
        }

        if (Promotion == null)
        {
            State = VisualState.Error;
            return;
        }

        Title = Promotion.Name;
        Description = Promotion.Description;
        Url = Promotion.Url;
        PromotionKind = Promotion.PromotionKind;

        // Webview promotions keep their current state until OnPageLoad.
        if (Promotion.PromotionKind != AdminTool.PromotionKind.Webview)
        {
            State = VisualState.Default;
        }
    }

    /// <summary>
    /// PromotionId is the key passed to the admin context lookup in LoadPromotion.
    /// </summary>
    public class Parameter
    {
        public int PromotionId;

        public Parameter(int promotionId)
        {
            PromotionId = promotionId;
        }
    }
}

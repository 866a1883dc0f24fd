/*
 * Maps a Deeplink's type to one of the abstract navigation methods that a platform subclass
 * implements, and gets back a Result. Authorization is skipped for a signed-in user, while
 * subscriptions send an anonymous user to authorization instead. Category ids are looked up in the
 * top category tree before any navigation. Only a NoDataError failure produces a snackbar; other
 * failures and unknown types end without a message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Deeplinks;

/// <summary>
/// Opens the screen a deeplink names. The platform supplies the navigation itself; screens that
/// need a signed-in user lead to authorization first, and a category is looked up in the catalog
/// tree so that a category with subcategories opens as a category and one without opens its
/// products.
/// </summary>
public abstract class BaseDeeplinkManager
{
	private readonly ICategoryRepository _categoryRepository;
	private readonly IUserContext _userContext;
	private readonly IInfoMessageService _infoMessageService;
	private readonly IDataBroker _dataBroker;

	protected BaseDeeplinkManager(
		ICategoryRepository categoryRepository,
		IUserContext userContext,
		IInfoMessageService infoMessageService,
		IInfoPagesRepository infoPagesRepository,
		IDataBroker dataBroker)
	{
		_categoryRepository = categoryRepository;
		_userContext = userContext;
		_infoMessageService = infoMessageService;
		InfoPagesRepository = infoPagesRepository;
		_dataBroker = dataBroker;
	}

	protected IInfoPagesRepository InfoPagesRepository { get; }

	public async Task ResolveDeeplink(Deeplink deeplink)
	{
		// Each branch yields a Result<Unit, DomainError>; None and any type without a case fall to
		// Done, a success that navigates nowhere.
		var result = deeplink.Type switch
		{
			DeeplinkType.Category => await NavigateToCategory(deeplink.Id),
			DeeplinkType.Product => await NavigateToProductDetails(new ProductDetailsViewModel.Parameter(deeplink.Id)),
			DeeplinkType.Authorization => _userContext.Authorized ? Done() : await NavigateToAuthorization(),
			DeeplinkType.Cart => await NavigateToCart(),
			DeeplinkType.Cashback => await NavigateToCashback(),
			DeeplinkType.Catalog => await NavigateToCatalog(),
			DeeplinkType.InfoExchangeRefund => await NavigateToInfoPages(
				new InfoPageIntermediateViewModel.Parameter(new List<InfoType> { InfoType.Exchange, InfoType.Refund }, "Обмен и возврат")),
			DeeplinkType.InfoPaymentDelivery => await NavigateToInfoPages(
				new InfoPageIntermediateViewModel.Parameter(new List<InfoType> { InfoType.Payment, InfoType.Delivery }, "Оплата и доставка")),
			DeeplinkType.InfoFAQ => await NavigateToFAQ(new FAQViewModel.Parameter(FAQType.Default)),
			DeeplinkType.Profile => await NavigateToProfile(),
			DeeplinkType.Selfscan => await NavigateToPriceChecker(),
			DeeplinkType.UserSubscriptions => _userContext.Authorized ? await NavigateToUserSubscriptions() : await NavigateToAuthorization(),
			DeeplinkType.Streams => await NavigateToStreams(),
			DeeplinkType.GiftCards => await NavigateToGiftCards(),
			_ => Done()
		};

		// Other error types are dropped here without any message; a category that cannot be found,
		// for example, is the NoDataError that triggers the snackbar.
		if (result.IsFailure && result.Error is NoDataError)
			_infoMessageService.ShowSnackbar("Не удалось открыть ссылку", SnackbarImage.Error);
	}

	/// <summary>
	/// The id is a category id when it is a number, otherwise a category code.
	/// </summary>
	private async Task<Result<Unit, DomainError>> NavigateToCategory(string id)
	{
		// The tree is requested for each category link; a repository failure is passed straight
		// through, so it shows no snackbar unless it is itself a NoDataError.
		var treeResult = await _categoryRepository.TopCategories();
		if (treeResult.IsFailure)
			return Result.Failure<Unit, DomainError>(treeResult.Error);

		// Example: id "42" parses, so a node whose Id is 42 is searched for at any depth through
		// Items; id "abc" does not parse and is matched against Code instead. A code made only of
		// digits can therefore never be found by code.
		var category = long.TryParse(id, out var categoryId)
			? treeResult.Value.FirstOrDefaultRecursive(x => x.Id == categoryId, x => x.Items)
			: treeResult.Value.FirstOrDefaultRecursive(x => x.Code == id, x => x.Items);

		// No match at any depth becomes NoDataError, which ResolveDeeplink turns into the error
		// snackbar.
		if (category is null)
			return Result.Failure<Unit, DomainError>(new NoDataError());

		// A node with at least one child opens as a category. Null or empty Items marks a leaf,
		// and its products screen gets its parameter through a data broker token rather than
		// directly.
		return category.Items?.Any() == true
			? await NavigateToCategory(new CategoryViewModel.Parameter(category))
			: await NavigateToProducts(_dataBroker.Push(new CatalogProductsViewModel.Parameter(category)));
	}

	/// <summary>
	/// Success with nothing to do, used when no navigation is needed.
	/// </summary>
	private static Result<Unit, DomainError> Done() => Result.Success<Unit, DomainError>(Unit.Default);

	protected abstract Task<Result<Unit, DomainError>> NavigateToAuthorization();

	protected abstract Task<Result<Unit, DomainError>> NavigateToCart();

	protected abstract Task<Result<Unit, DomainError>> NavigateToCashback();

	protected abstract Task<Result<Unit, DomainError>> NavigateToCatalog();

	protected abstract Task<Result<Unit, DomainError>> NavigateToCategory(CategoryViewModel.Parameter parameter);

	protected abstract Task<Result<Unit, DomainError>> NavigateToProductDetails(ProductDetailsViewModel.Parameter parameter);

	protected abstract Task<Result<Unit, DomainError>> NavigateToProducts(BrokerToken parameter);

	protected abstract Task<Result<Unit, DomainError>> NavigateToFAQ(FAQViewModel.Parameter parameter);

	protected abstract Task<Result<Unit, DomainError>> NavigateToInfoPages(InfoPageIntermediateViewModel.Parameter parameter);

	protected abstract Task<Result<Unit, DomainError>> NavigateToProfile();

	protected abstract Task<Result<Unit, DomainError>> NavigateToPriceChecker();

	protected abstract Task<Result<Unit, DomainError>> NavigateToUserSubscriptions();

	protected abstract Task<Result<Unit, DomainError>> NavigateToStreams();

	protected abstract Task<Result<Unit, DomainError>> NavigateToGiftCards();
}

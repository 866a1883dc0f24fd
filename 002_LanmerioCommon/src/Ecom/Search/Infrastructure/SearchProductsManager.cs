/*
 * Runs product searches for the active store and keeps the query, visual state, results, filters
 * and sort in the shared search repository. Every public search overload funnels into the private
 * ProductsBySearchQuery, which builds a request from the selected filters, category code and sort,
 * calls the search service, and then handles failure, empty results or adult items before storing
 * results. When adult items appear without prior age-gate consent, a dialog is shown, and on
 * refusal the search reruns excluding adult items. ProductCountBySearchQuery fetches a raw result
 * for a candidate filter set, and ProductCountBySearchResult then stores that result's filters and
 * returns its count. The adult flag of the last successful search carries over to later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Search.DTO;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.Common;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Search.Infrastructure
{
	public class SearchProductsManager : IApplicationStateObserver
	{
		/// <summary>
		/// Request filter key for the category; a selected filter already using this key wins over
		/// the categoryCode argument.
		/// </summary>
		const string CATEGORY_CODE_KEY = "categoryCode";

		readonly SearchProductsRepository _searchProductsRepository;
		readonly SearchProductsService _searchProductsService;
		readonly SearchQueryHistoryRepository _searchQueryHistoryRepository;
		readonly ICurrentStoreSelectDialog _currentStoreSelectDialog;
		readonly IEcomContext _ecomContext;
		readonly IUserContext _userContext;
		readonly SearchAutohintsService _autohintsService;

		/// <summary>
		/// Null sends no adult restriction; false is set after the user declines the age gate. It
		/// is reused by the parameterless overload and by ProductCountBySearchQuery.
		/// </summary>
		bool? _isAdultState;

		public event EventHandler OnSearchReset;

		public SearchProductsManager(
			SearchProductsRepository searchProductsRepository,
			SearchProductsService searchProductsService,
			IEcomContext ecomContext,
			ICurrentStoreSelectDialog currentStoreSelectDialog,
			SearchQueryHistoryRepository searchQueryHistoryRepository,
			IUserContext userContext,
			SearchAutohintsService autohintsService
			)
		{
			_searchProductsRepository = searchProductsRepository;
			_searchProductsService = searchProductsService;
			_ecomContext = ecomContext;
			_currentStoreSelectDialog = currentStoreSelectDialog;
			_searchQueryHistoryRepository = searchQueryHistoryRepository;
			_userContext = userContext;
			_autohintsService = autohintsService;

			// Logging in or out both wipe the search state and the query history; the handler
			// returns the history-clearing task.
			_userContext.AfterLoggedIn += () =>
											   {
												   ResetSearchState();
												   return _searchQueryHistoryRepository.ClearSearchHistory();
											   };

			_userContext.AfterLoggedOut += () =>
											   {
												   ResetSearchState();
												   return _searchQueryHistoryRepository.ClearSearchHistory();
											   };
		}

		public void OnPaused()
		{
		}

		public void OnResumed()
		{
		}

		public void Start()
		{
		}

		/// <summary>
		/// Repeats the stored query with no category, saving it to history, without analytics and
		/// with the remembered adult flag.
		/// </summary>
		public Task<Result<SearchProducts, DomainError>> ProductsBySearchQuery() => ProductsBySearchQuery(_searchProductsRepository.CurrentSearchQuery, null, true, false, _isAdultState);

		public Task<Result<SearchProducts, DomainError>> ProductsBySearchQuery(string query) => ProductsBySearchQuery(query, true);

		public Task<Result<SearchProducts, DomainError>> ProductsBySearchQuery(string query, bool saveQuery) => ProductsBySearchQuery(query, null, sendAnalytics: false, saveQuery: saveQuery);

		/// <summary>
		/// The private overload takes saveQuery before sendAnalytics, so the arguments are
		/// reordered here; isAdult stays null, clearing any earlier restriction.
		/// </summary>
		public Task<Result<SearchProducts, DomainError>> ProductsBySearchQuery(string query, string categoryCode, bool sendAnalytics, bool saveQuery) => ProductsBySearchQuery(query, categoryCode, saveQuery, sendAnalytics, null);

		async Task<Result<SearchProducts, DomainError>> ProductsBySearchQuery(string query, string categoryCode, bool saveQuery, bool sendAnalytics, bool? isAdult = null)
		{
			// The state and query are stored before any await, so the query stays set even if the
			// search later fails.
			_searchProductsRepository.SetSearchState(SearchVisualState.InProgress);
			_searchProductsRepository.SetSearchQuery(query);

			if(saveQuery)
			{
				await _searchQueryHistoryRepository.AddSearchQueryEntry(query);
			}

			var searchRequestQuery = new SearchRequestDTO();

			// Filters with no selection are dropped; each remaining one yields a key/value pair,
			// and ToDictionary throws if two share a key.
			var activeFilters = _searchProductsRepository.CurrentSearchFilters
															 .SelectNotNull(filter => filter.GetSelectedFilter())
															 ;

			if(activeFilters.Any())
			{
				searchRequestQuery.Filters = activeFilters.ToDictionary(filter => filter.Item1, filter => filter.Item2);
			}

			// For example, a selected categoryCode filter of "A" with argument "B" still sends
			// "A".
			if(!string.IsNullOrEmpty(categoryCode))
			{
				if(searchRequestQuery.Filters == null)
				{
					searchRequestQuery.Filters = new Dictionary<string, object>();
				}

				if(!searchRequestQuery.Filters.ContainsKey(CATEGORY_CODE_KEY))
				{
					searchRequestQuery.Filters[CATEGORY_CODE_KEY] = categoryCode;
				}
			}

			// Uses the value of the first selected sort, or "default" when none is selected or its
			// value is null.
			searchRequestQuery.Sort = _searchProductsRepository.CurrentSearchSorts
															   .FirstOrDefault(s => s.IsSelected)?
															   .Value ?? "default"
															   ;

			var result = await _searchProductsService.ProductsBySearchQuery(query, _ecomContext.ActiveStore.Id, isAdult, searchRequestQuery);

			// Failure clears results and filters but leaves the query in the repository.
			if(result.IsFailure)
			{
				_searchProductsRepository.SetSearchState(SearchVisualState.NotFound);
				_searchProductsRepository.ClearSearchResults();
				_searchProductsRepository.ClearSearchFilters();
				return Result.Failure<SearchProducts, DomainError>(result.Error);
			}

			// Flattens the products of every item, treating a null Products list as empty;
			// products is null when the response or its Items is null.
			List<Product> products = result.Value?.Items?.SelectMany(item => item.Value.Products ?? Array.Empty<Product>()).ToList();

			if(products.IsNullOrEmpty())
			{
				// Analytics for a zero-result search fire only for an actual empty list, not when
				// products is null.
				if(sendAnalytics && products != null && products.Count == 0)
				{
					AppAnalytics.Ecom.Search(query, Array.Empty<Product>());
				}

				_searchProductsRepository.SetSearchState(SearchVisualState.NotFound);

				_searchProductsRepository.ClearSearchFilters();
				_searchProductsRepository.ClearSearchResults();
				return Result.Failure<SearchProducts, DomainError>(new NoDataError());
			}

			if(sendAnalytics)
			{
				AppAnalytics.Ecom.Search(query, products.ToArray());
			}

			bool containsAdult = products.Any(item => item.IsAdult);

			// If adult products are found and the age gate has not been accepted -> show agegate
			if(containsAdult && _ecomContext.AgeGateAgreement != AgreeState.Yes)
			{
				var ageGateAgreement = await _currentStoreSelectDialog.ShowAgeGateDialogAsync();

				// If user rejected or closed the dialog without any action - clear products in memory
				if(ageGateAgreement != AgreeState.Yes)
				{
					// Any answer other than Yes, including Error, drops results held in memory.
					_searchProductsRepository.ClearSearchResults();
				}

				switch(ageGateAgreement)
				{
					// Retries with isAdult false and saveQuery false, so the query is not added to
					// history twice; the analytics flag is passed through unchanged.
					case AgreeState.None:
					case AgreeState.No:

						// Load products again excluding adult items
						return await ProductsBySearchQuery(query, categoryCode, false, sendAnalytics, false);
					// Returns without updating the visual state, which was last set to InProgress.
					case AgreeState.Error:
						return Result.Failure<SearchProducts, DomainError>(new UnknownError());
					case AgreeState.Yes:
						break;
				}
			}

			_searchProductsRepository.SetSearchState(SearchVisualState.Content);

			// With no filters in the response the stored filters are cleared; otherwise the
			// response is stored and its selected filters are restored.
			if(result.Value?.Filters is null || result.Value.Filters.IsNullOrEmpty())
			{
				_searchProductsRepository.ClearSearchFilters();
			}
			else
			{
				_searchProductsRepository.SetSearchResult(result.Value, null);

				if(result.Value?.SelectedFilters != null)
				{
					_searchProductsRepository.RestoreSearchFilters(result.Value.SelectedFilters, null);
				}
			}

			// Marks as selected only the sort whose value equals the sort reported in the
			// response.
			if(!String.IsNullOrWhiteSpace(result.Value?.Sort))
			{
				_searchProductsRepository.CurrentSearchSorts.ForEach(s => s.IsSelected = s.Value == result.Value.Sort);
			}

			_searchProductsRepository.SetSearchResults(products);

			// Only a successful search updates the remembered flag, so failures and empty results
			// keep the previous one.
			_isAdultState = isAdult;

			return Result.Success<SearchProducts, DomainError>(new SearchProducts
															   {
																   IsAdult = containsAdult,
																   Products = products
															   });
		}

		/// <summary>
		/// Builds the request like the main search but from caller-supplied filters, with no
		/// category code, history entry or repository state change.
		/// </summary>
		public async Task<Result<SearchResult, DomainError>> ProductCountBySearchQuery(string query, IEnumerable<BaseFilterItemViewModel> filters)
		{
			var searchRequestQuery = new SearchRequestDTO();

			var activeFilters = filters.SelectNotNull(filter => filter.GetSelectedFilter());

			if(activeFilters.Any())
			{
				searchRequestQuery.Filters = activeFilters.ToDictionary(filter => filter.Item1, filter => filter.Item2);
			}

			searchRequestQuery.Sort = _searchProductsRepository.CurrentSearchSorts
															   .FirstOrDefault(s => s.IsSelected)?
															   .Value ?? "default"
															   ;

			return await _searchProductsService.ProductsBySearchQuery(query, _ecomContext.ActiveStore.Id, _isAdultState, searchRequestQuery);
		}

		/// <summary>
		/// On failure the error passes through; on success the response's filters go into the
		/// repository with CurrentSearchFiltersCopy as the second argument, and the result's Count
		/// is returned.
		/// </summary>
		public Result<int, DomainError> ProductCountBySearchResult(Result<SearchResult, DomainError> result)
		{
			if(result.IsFailure)
			{
				return Result.Failure<int, DomainError>(result.Error);
			}

			if(result.Value.Filters != null && !result.Value.Filters.IsNullOrEmpty())
			{
				_searchProductsRepository.SetSearchResult(result.Value, _searchProductsRepository.CurrentSearchFiltersCopy);

				if(result.Value.SelectedFilters != null)
				{
					_searchProductsRepository.RestoreSearchFilters(result.Value.SelectedFilters, _searchProductsRepository.CurrentSearchFiltersCopy);
				}
			}

			return Result.Success<int, DomainError>(result.Value.Count);
		}

		/// <summary>
		/// The event is raised last, so subscribers observe fully cleared query, results, filters,
		/// sort and autohint state.
		/// </summary>
		public void ResetSearchState()
		{
			_searchProductsRepository.SetSearchQuery(string.Empty);
			_searchProductsRepository.SetSearchState(SearchVisualState.None);
			_searchProductsRepository.ClearSearchResults();
			_searchProductsRepository.ClearSearchFilters();
			_searchProductsRepository.ResetSearchSort();
			_autohintsService.ResetState();

			OnSearchReset?.Invoke(this, EventArgs.Empty);
		}
	}
}

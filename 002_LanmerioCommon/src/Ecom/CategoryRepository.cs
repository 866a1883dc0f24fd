/*
 * Fetches catalogue data for the active store from the e-commerce API and turns it into domain
 * models or domain errors. Each public method builds a lambda that calls one IEcomApi endpoint and
 * hands it to the request executor with Polly's optimistic timeout. It then checks the payload and
 * converts it with the static Mapper. Service failures and the local ApiContractError both pass
 * through ToBaseDomainError, so callers only ever see DomainError. The store id comes from the
 * shared IEcomContext, so an active store must be set before any call.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;
using Polly.Timeout;
using static Lanmerio.Common.Base.Errors.BaseServiceToBaseDomainErrorExtensions;

namespace Lanmerio.Common.Ecom
{
    public class CategoryRepository : ICategoryRepository
    {
        private readonly IEcomApi _api;
        private readonly IEcomContext _ecomContext;
        private readonly IRequestExecutor _requestExecutor;

        public CategoryRepository(IEcomApi api, IEcomContext ecomContext, IRequestExecutor requestExecutor)
        {
            _api = api;
            _ecomContext = ecomContext;
            _requestExecutor = requestExecutor;
        }

        public async Task<Result<Brand, DomainError>> Brand(string brandName)
        {
            // The token given to the lambda is forwarded to the API call, because Polly's
            // optimistic timeout cancels only through that token. The store id is read when the
            // executor runs the lambda, not when this method is entered.
            var response = await _requestExecutor
                .Execute<BrandResponseDto>(
                    ct => _api.Brand(_ecomContext.ActiveStore.Id, brandName, ct),
                    default,
                    TimeoutStrategy.Optimistic
                ).ConfigureAwait(false);


            // Mapper.Map never fails a brand: a bad or missing category list becomes an empty one,
            // so an empty brand still counts as success here.
            return response.Map(
                dto => Mapper.Map(dto),
                err => err.ToBaseDomainError()
            );
        }
        
        public async Task<Result<List<Category>, DomainError>> TopCategories(bool promoOnly = false, 
                                                                              bool activeOnly = false, 
                                                                              bool cashbackOnly = false,
                                                                              bool showHidden = false)
        {
            // Each filter is sent as "1" when true and null when false. The API argument order
            // puts showHidden before cashbackOnly, which differs from this method's parameter
            // order.
            var response = await _requestExecutor
                .Execute<List<CategoryDto>>(
                    ct => _api.TopCategories(_ecomContext.ActiveStore.Id, 
                        promoOnly ? "1" : null, 
                        activeOnly ? "1" : null, 
                        showHidden ? "1" : null,
                        cashbackOnly ? "1" : null, ct),
                    default,
                    TimeoutStrategy.Optimistic
                ).ConfigureAwait(false);

            // Ensure runs before Map, so an empty list becomes ApiContractError and is converted
            // by the same ToBaseDomainError lambda as transport errors. A failed response passes
            // through Ensure unchanged.
            return response.Ensure(
                    dto => dto.Count != 0,
                    new ApiContractError())
                .Map(
                    dto => dto.Select(categoryDto => Mapper.Map(categoryDto)).ToList(),
                    err => err.ToBaseDomainError());
        }

        public async Task<Result<List<Category>, DomainError>> GetCategoriesTree(string code, bool showHidden = false)
        {
            var response = await _requestExecutor
                .Execute<List<CategoryDto>>(
                    ct => _api.Categories(_ecomContext.ActiveStore.Id, code, 
                        showHidden ? "1" : null, "1", ct),
                    default,
                    TimeoutStrategy.Optimistic
                ).ConfigureAwait(false);

            // The property pattern also rejects a null list, so a null or an empty body both fail
            // before mapping.
            return response.Ensure(
                    dto => dto is { Count: > 0 }, 
                    new ApiContractError())
                .Map(
                    dto => dto.Select(categoryDto => Mapper.Map(categoryDto)).ToList(),
                    err => err.ToBaseDomainError());
        }

        public async Task<Result<List<Category>, DomainError>> GetSubCategories(string code)
        {
            var response = await _requestExecutor
                .Execute<CategoriesPreviewDto>(
                    ct => _api.CategoriesPreview(_ecomContext.ActiveStore.Id, code, ct),
                    default,
                    TimeoutStrategy.Optimistic
                ).ConfigureAwait(false);

            // The null check comes first, so a null body fails as ApiContractError instead of
            // throwing on SubCategories. Only each entry's Category is mapped.
            return response.Ensure(
                    dto => dto != null && dto.SubCategories.Count > 0, 
                    new ApiContractError())
                .Map(
                    dto => dto.SubCategories.Select(categoryDto => Mapper.Map(categoryDto.Category)).ToList(),
                    err => err.ToBaseDomainError());
        }

        public async Task<Result<List<Category>, DomainError>> GetSubCategoriesSecondLevel(string code, bool isShowHidden = false)
        {
            // This sends the same request as GetCategoriesTree, with isShowHidden in place of
            // showHidden, and checks and maps the result the same way.
            var response = await _requestExecutor
                .Execute<List<CategoryDto>>(
                    ct => _api.Categories(_ecomContext.ActiveStore.Id, code, 
                        isShowHidden ? "1" : null, "1", ct),
                    default,
                    TimeoutStrategy.Optimistic
                ).ConfigureAwait(false);

            return response.Ensure(
                    dto => dto is { Count: > 0 }, 
                    new ApiContractError())
                .Map(
                    dto => dto.Select(categoryDto => Mapper.Map(categoryDto)).ToList(),
                    err => err.ToBaseDomainError());
        }
    }
}

/*
 * Wraps store API calls in the request executor and turns each reply into a `Result` holding
 * models or a `DomainError`. Each method runs the same chain: execute the call, check the body
 * with `Ensure`, then `Map` the value to models and convert any error with `ToBaseDomainError`. A
 * null or empty body never reaches the caller as success, because `Ensure` turns it into a
 * failure.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Common;
using Lanmerio.Common.Navigation.Attributes;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Profile.Stores.Infrastructure;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Extensions;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile.Stores.Services
{
    [RegisterSingleton(typeof(IFullStoreService))]
    public class FullStoreService : IFullStoreService
    {
        private readonly IFullStoreApi _api;
        private readonly IDeviceService _deviceService;
        private readonly IRequestExecutor _requestExecutor;
        
        public FullStoreService(
            IFullStoreApi api,
            IRequestExecutor requestExecutor,
            IDeviceService deviceService)
        {
            _api = api;
            _requestExecutor = requestExecutor;
            _deviceService = deviceService;
        }

        public async Task<Result<FullStoreModel, DomainError>> GetStoreAsync(int storeId)
        {
            // The executor supplies the token `t`; no caller token is passed here. A null body
            // becomes `ApiContractError`.
            return (await _requestExecutor.Execute(t => _api.GetStore(storeId, t))
                    .ConfigureAwait(false))
                .Ensure(x => x is not null, new ApiContractError())
                .Map(dto => dto.ToModel(), err => err.ToBaseDomainError());
        }

        public async Task<Result<List<FullStoreModel>, DomainError>> GetSelfScanStores(CancellationToken token = default)
        {
            // An empty list counts as a failure with `ApiContractError`, so callers never receive
            // a successful result with zero stores. The caller's token goes to the executor.
            return (await _requestExecutor.Execute(t => _api.GetSelfScanStores(t), token)
                    .ConfigureAwait(false))
                .Ensure(x => x is { Count: > 0 }, new ApiContractError())
                .Map(dto => dto.ToModel(), err => err.ToBaseDomainError());
        }

        public async Task<Result<List<FullStoreModel>, DomainError>> GetStoresAsync()
        {
            return (await _requestExecutor.Execute(t => _api.GetStores(t))
                    .ConfigureAwait(false))
                .Ensure(x => x is { Count: > 0 }, new ApiContractError())
                .Map(dto => dto.ToModel(), err => err.ToBaseDomainError());
        }

        public async Task<Result<List<FullStoreServiceModel>, DomainError>> GetServicesAsync()
        {
            // Sends the device's build number and OS version with the request. An empty or null
            // list fails with `UnknownServiceError`, and `ToList` turns the mapped sequence into
            // the `List` the signature returns.
            return (await _requestExecutor.Execute(t => _api.GetAllServicesAsync(_deviceService.BuildNumberAndOSVersion, t))
                    .ConfigureAwait(false))
                .Ensure(x => x is { Count: > 0 }, new UnknownServiceError())
                .Map(dto => dto.ToModel().ToList(), err => err.ToBaseDomainError());
        }
    }
}

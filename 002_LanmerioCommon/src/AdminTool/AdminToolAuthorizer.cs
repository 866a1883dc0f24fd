/*
 * Supplies a UDID key, either seeded at app start or fetched once from the auth API for this
 * device, and caches it so later calls return it without a network round trip. Environment changes
 * clear the cache, so the next call fetches again.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Common;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;
using Polly.Timeout;

namespace Lanmerio.Common.AdminTool
{
    public class AdminToolAuthorizer : IAdminToolAuthorizer
    {

        private readonly IAuthApi _api;

        private readonly IDeviceService _deviceService;

        private readonly IRequestExecutor _requestExecutor;

        /// <summary>
        /// Null means no key is known yet for the current environment; only a successful fetch or
        /// the app-start seed fills it.
        /// </summary>
        private string _cachedUdidKey;

        public AdminToolAuthorizer(
            IAuthApi api,
            IEnvironmentManager environmentManager,
            IDeviceService deviceService,
            IRequestExecutor requestExecutor
        )
        {
            _api = api;
            _deviceService = deviceService;
            _requestExecutor = requestExecutor;

            // Clears the key because it was issued under the old environment.
            environmentManager.EnvironmentChangedWeak += _ => { _cachedUdidKey = null; };
        }

        public void InitializeUdidKeyAtAppStart(string udidKey)
        {
            _cachedUdidKey = udidKey;
        }

        public async Task<Result<string, ServiceError>> UdidKey(CancellationToken cancellationToken = default)
        {
            if (_cachedUdidKey != null) { return Result.Success<string, ServiceError>(_cachedUdidKey); }

            // Map runs only on success, so a failed or timed-out request leaves the cache null and
            // the next call retries.
            return await _requestExecutor.Execute(ct => _api.Udid(_deviceService.Udid, ct), default, TimeoutStrategy.Pessimistic)
                .Map((UdidDto dto) => _cachedUdidKey = dto.Key);
        }
    }
}

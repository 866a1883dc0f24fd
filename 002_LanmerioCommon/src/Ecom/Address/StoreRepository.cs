/*
 * Wraps the store service's receive-methods call in a short-lived cache shared by all callers of
 * one instance. Calls are serialized with a semaphore, so callers that arrive during a fetch wait
 * and then receive the freshly cached result instead of starting another request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Address.DTO;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Extensions;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Address
{
    public class StoreRepository
    {
        private readonly IStoreService _storeService;

        private Result<ReceiveMethodsResponseDTO, DomainError> ReceiveMethodsResult { get; set; }

        /// <summary>
        /// MinValue makes the first call always fetch, since the elapsed time is far beyond the
        /// cache window.
        /// </summary>
        private DateTime ReceiveMethodsResultTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Reuse window: a result fetched at t=0 is returned for calls up to t=5s, and a call at
        /// t=6s fetches again.
        /// </summary>
        private readonly TimeSpan ReceiveMethodsCacheTime = TimeSpan.FromSeconds(5);

        /// <summary>
        /// One slot, so only one caller at a time checks and refreshes the cache.
        /// </summary>
        private readonly SemaphoreSlim _receiveMethodsSemaphore = new(1);

        public StoreRepository(IStoreService storeService)
        {
            _storeService = storeService;
        }

        public async Task<Result<ReceiveMethodsResponseDTO, DomainError>> ReceiveMethods()
        {
            await _receiveMethodsSemaphore.WaitAsync();
            try
            {
                if ((DateTime.UtcNow - ReceiveMethodsResultTime) <= ReceiveMethodsCacheTime)
                {
                    return ReceiveMethodsResult;
                }

                Result<ReceiveMethodsResponseDTO, DomainError> result = await _storeService.ReceiveMethods();
                // Failures are cached as well, so an error is returned unchanged for the rest of
                // the window.
                ReceiveMethodsResult = result;
                ReceiveMethodsResultTime = DateTime.UtcNow;
                return result;
            }
            finally
            {
                // Released in finally so a throwing service call cannot leave later callers
                // waiting forever.
                _receiveMethodsSemaphore.Release();
            }
        }
    }
}

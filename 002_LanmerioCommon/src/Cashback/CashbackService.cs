/*
 * Calls the cashback balance endpoint through IRequestExecutor and converts the response DTO into
 * a CashbackBalance. Request errors are turned into domain errors.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Cashback.DTO;
using Lanmerio.Common.Cashback.Models;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback
{
    public class CashbackService : ICahsbackService
    {
        private readonly ICashbackApi _cashbackApi;
        private readonly IRequestExecutor _requestExecutor;
        
        public CashbackService(ICashbackApi cashbackApi, IRequestExecutor requestExecutor)
        {
            _cashbackApi = cashbackApi;
            _requestExecutor = requestExecutor;
        }

        public async Task<Result<CashbackBalance, DomainError>> GetAwailableCashbackBalanceAsync(string token, int magentoId)
        {
            // The token and customer id travel in the request body. The executor supplies the
            // cancellation token to the API call.
            var response = await _requestExecutor.Execute(ct => _cashbackApi.GetBalanceAsync(new BodyDto(token, magentoId), ct)).ConfigureAwait(false);

            // A success is mapped through Mapper.Map. An executor error is converted with
            // ToBaseDomainError, so callers only ever see DomainError.
            return response
                .Map(dto => Mapper.Map(dto), err => err.ToBaseDomainError());
            
        }
       
    }
}

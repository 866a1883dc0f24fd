using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Cashback.DTO;
using Refit;

namespace Lanmerio.Common.Cashback
{
    /// <summary>
    /// Refit contract for the cashback wallet host; the session token travels in the body.
    /// </summary>
    public interface ICashbackApi
    {
        [Post("/balance")]
        Task<CashbackBalanceDto> GetBalanceAsync([Body] BodyDto body, CancellationToken cancellationToken);
    }
}

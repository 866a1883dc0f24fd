using Lanmerio.Common.Base.Errors.Service;
using CSharpFunctionalExtensions;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.AdminTool
{
    /// <summary>
    /// Supplies the device identifier used in admin-tool requests.
    /// </summary>
    public interface IAdminToolAuthorizer
    {

        /// <summary>
        /// Seeds the key held in memory at startup, so UdidKey can return it without a request.
        /// </summary>
        void InitializeUdidKeyAtAppStart(string udidKey);

        /// <summary>
        /// Получить удид из памяти или ключ создания удида (псевдоудид, псевдоключ, key)
        /// </summary>
        Task<Result<string, ServiceError>> UdidKey(CancellationToken cancellationToken = default);
    }
}

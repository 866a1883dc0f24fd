/*
 * Domain-level start-up contract: Initialize takes the device udid, region and store, and both
 * calls return a Result carrying a DomainError on failure.
 */
using CSharpFunctionalExtensions;
using Lanmerio.Common.AdminTool.Models;
using Lanmerio.Common.Base.Errors.Domain;
using System.Threading.Tasks;

namespace Lanmerio.Common.AdminTool
{
    public interface IAdminToolService
    {
        Task<Result<Initialization, DomainError>> Initialize(string deviceUdid, string regionFiasId, string storeId);
        Task<Result<AppConfig, DomainError>> AppConfig();
    }
}

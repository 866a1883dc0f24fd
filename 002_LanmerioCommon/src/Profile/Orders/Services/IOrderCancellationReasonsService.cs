/*
 * Wraps the cancellation reasons in a Result whose failure is a DomainError.
 */
namespace Lanmerio.Common.Profile.Orders.Services;

using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Orders.Dto;
using CSharpFunctionalExtensions;

public interface IOrderCancellationReasonsService
{
    public Task<Result<PossibleOrderCancellationReasonsDto, DomainError>> GetOrderCancellationReasonsAsync();
}

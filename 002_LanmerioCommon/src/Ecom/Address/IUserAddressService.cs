/*
 * Reads and replaces the current delivery address. A successful update returns Unit, and any
 * failure comes back as a DomainError.
 */
using System.Reactive;
using System.Threading.Tasks;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Address
{
    public interface IUserAddressService
    {
        Task<Result<Unit, DomainError>> UpdateCurrentAddress(DeliveryAddress address);
        Task<Result<DeliveryAddress, DomainError>> CurrentAddress();
    }
}

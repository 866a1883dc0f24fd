/*
 * Declares an asynchronous contact loader that exposes a HasLoadedContacts flag and a read-only
 * list of ContactViewModel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public interface IContactsLoader
{
    bool HasLoadedContacts { get; }
    
    IReadOnlyList<ContactViewModel> LoadedContacts { get; }
    
    Task LoadContacts();
}

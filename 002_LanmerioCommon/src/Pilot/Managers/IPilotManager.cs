/*
 * Pilot-region logic: Preload first, then query or set the selected region and run the pilot flow.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.Address.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Pilot.Managers;

public interface IPilotManager
{
    Task<Result> Preload();

    bool IsPilotRegion();

    City SelectedRegion { get; set; }

    bool IsPilotRegionDialogWasShown { get; set; }

    Task<bool> ShowPilotFlowAsync();

    void SetResultForPilotFlow();
}

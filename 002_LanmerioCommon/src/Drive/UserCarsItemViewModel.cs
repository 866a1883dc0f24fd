/*
 * One row of a car list, built from either a car or just a view type. Without a car, the text
 * falls back to empty strings and IsEnabled is false.
 */
using Lanmerio.Common.Ecom.Drive;

namespace Lanmerio.Common.Drive;

public class UserCarsItemViewModel
{
    public UserCarsItemViewModel(Car car)
    {
        Car = car;
    }
    
    public UserCarsItemViewModel(UserCarsItemViewType viewType)
    {
        ViewType = viewType;
    }

    public Car Car { get; private set; }
    public string CarNumber => Car?.CarNumber ?? string.Empty;
    public string CarName => $"{Car?.CarColor ?? string.Empty} {Car?.CarMark ?? string.Empty}";
    public bool IsEnabled => Car?.IsDefault ?? false;
    public UserCarsItemViewType ViewType { get; set; }
}

namespace Lanmerio.Common.Drive;

/// <summary>
/// A row of the car list: a saved car (the default for rows built from a car) or the "add a car"
/// row.
/// </summary>
public enum UserCarsItemViewType
{
    Default,
    AddNewCar
}

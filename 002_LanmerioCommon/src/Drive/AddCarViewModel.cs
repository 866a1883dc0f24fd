/*
 * Adds a new car through the car repository when the shared car form runs SaveCar. On failure the
 * error is translated into ErrorTitle and ErrorMessage and State becomes Error. On success OnClose
 * is signalled.
 */
using System.Reactive;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Drive;

namespace Lanmerio.Common.Drive;

public class AddCarViewModel : CarFormViewModel
{
    public AddCarViewModel(ICarsRepository carsRepository, DefaultErrorTranslator errorTranslator, Parameter parameter) : base(carsRepository, errorTranslator, parameter)
    {
    }

    public override string Title => "Добавьте автомобиль";

    protected override async Task SaveCar()
    {
        // Every car added here is saved with IsDefault set to true.
        var saveResult = await CarsRepository.SaveCar(new Car
        {
            CarNumber = CarNumber,
            CarColor = CarColor,
            CarMark = CarBrand,
            IsDefault = true,
        });
        
        if (saveResult.IsFailure)
        {
            (string ErrorTitle, string ErrorMessage) = ErrorTranslator.Translate(saveResult.Error);
            this.ErrorTitle = ErrorTitle;
            this.ErrorMessage = ErrorMessage;
            
            State = Common.VisualState.Error;
            
            return;
        }
        
        OnClose.OnNext(Unit.Default);
    }
}

/*
 * Edits an existing car with the shared car form. The constructor fills the fields from the car in
 * Parameter, and SaveCar sends an update that carries that car's Id. A failure sets the translated
 * error texts and State Error, while success signals OnClose. This form hides the description.
 */
using System.Reactive;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Drive;

namespace Lanmerio.Common.Drive;

public class EditCarViewModel : CarFormViewModel
{
    public EditCarViewModel(ICarsRepository carsRepository, DefaultErrorTranslator errorTranslator, Parameter parameter) : base(carsRepository, errorTranslator, parameter)
    {
        // These values equal the starting values, so CarInformationChanged stays false and saving
        // is disabled until a field is edited.
        CarBrand = _parameter.Car.CarMark;
        CarColor = _parameter.Car.CarColor;
        CarNumber = _parameter.Car.CarNumber;
    }

    public override string Title => "Редактировать автомобиль";
    
    public override string Description => string.Empty;
    
    public override bool IsDescriptionVisible => false;

    protected override async Task SaveCar()
    {
        var saveResult = await CarsRepository.UpdateCar(new Car
        {
            CarNumber = CarNumber,
            CarColor = CarColor,
            CarMark = CarBrand,
            IsDefault = true,
            Id = _parameter.Car.Id,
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

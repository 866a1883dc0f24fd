/*
 * Shared form logic for a car's number, color and brand, used by subclasses that add or edit a
 * car. The constructor keeps the starting values from the car in Parameter, or empty strings when
 * there is none. Save is enabled only when all three fields are filled, shorter than 25
 * characters, and at least one differs from its starting value. OnSaveClick feeds a subject that
 * PerformDebouncingTask pipes into the subclass's SaveCar. Subclasses report the result through
 * State, the error texts and OnClose, which the view watches through CloseCommand.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Drive;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Drive;

public abstract class CarFormViewModel : ScreenViewModel
{
    protected Parameter _parameter;
    protected readonly ICarsRepository CarsRepository;
    protected readonly IErrorTranslator ErrorTranslator;
    
    /// <summary>
    /// Compares with ordinal equality. For example, changing "AB12" to "AB13" makes this true, and
    /// changing it back makes it false again.
    /// </summary>
    private bool CarInformationChanged => CarNumber != _startedCarNumber || CarColor != _startedCarColor || CarBrand != _startedCarBrand;
    private readonly string _startedCarNumber;
    private readonly string _startedCarColor;
    private readonly string _startedCarBrand;
    
    protected CarFormViewModel(ICarsRepository carsRepository,  DefaultErrorTranslator errorTranslator, Parameter parameter)
    {
        CarsRepository = carsRepository;
        ErrorTranslator = errorTranslator;
        _parameter = parameter;
        // Field initializers run before this body, so _onSave already exists here. The
        // subscription is disposed with CloseDisposable.
        _onSave
            .PerformDebouncingTask(SaveCar)
            .Subscribe()
            .AddTo(CloseDisposable);
        
        // With no car the starting values are empty, the same as the field defaults, so nothing
        // counts as changed until the user types.
        if(_parameter.Car == null)
        {
            _startedCarColor = string.Empty;
            _startedCarBrand = string.Empty;
            _startedCarNumber = string.Empty;
            return;
        }
        
        _startedCarColor = _parameter.Car.CarColor;
        _startedCarBrand = _parameter.Car.CarMark;
        _startedCarNumber = _parameter.Car.CarNumber;
    }

    private readonly Subject<Unit> _onSave = new Subject<Unit>();
    protected readonly Subject<Unit> OnClose = new Subject<Unit>();
    private VisualState _state = VisualState.Default;
    
    public VisualState State
    {
        get => _state;
        protected set
        {
            if (_state == value)
                return;
            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }
    
    public virtual string Title => "Добавьте автомобиль";
    public virtual string Description => "Пожалуйста, добавьте данные Вашего автомобиля чтобы мы смогли найти его в\u00A0зоне выдачи";
    public virtual bool IsDescriptionVisible => true;
    
    private string _carNumber = string.Empty;
    public string CarNumber
    {
        get => _carNumber;
        set
        {
            if (string.Equals(_carNumber, value, StringComparison.InvariantCulture))
                return;
            _carNumber = value;
            // SaveButtonEnabled and CarInformationChanged read this field, so they are notified as
            // well.
            RaisePropertyChanged(nameof(CarInformationChanged));
            RaisePropertyChanged(nameof(SaveButtonEnabled));
            RaisePropertyChanged(nameof(CarNumber));
        }
    }
    
    private string _carColor = string.Empty;
    public string CarColor
    {
        get => _carColor;
        set
        {
            if (string.Equals(_carColor, value, StringComparison.InvariantCulture))
                return;
            _carColor = value;
            RaisePropertyChanged(nameof(CarInformationChanged));
            RaisePropertyChanged(nameof(SaveButtonEnabled));
            RaisePropertyChanged(nameof(CarColor));
        }
    }
    
    private string _carBrand = string.Empty;
    public string CarBrand
    {
        get => _carBrand;
        set
        {
            if (string.Equals(_carBrand, value, StringComparison.InvariantCulture))
                return;
            _carBrand = value;
            RaisePropertyChanged(nameof(CarInformationChanged));
            RaisePropertyChanged(nameof(SaveButtonEnabled));
            RaisePropertyChanged(nameof(CarBrand));
        }
    }

    private string _errorTitle = string.Empty;
    public string ErrorTitle
    {
        get => _errorTitle;
        protected set
        {
            if (string.Equals(_errorTitle, value, StringComparison.InvariantCulture))
                return;
            _errorTitle = value;
            RaisePropertyChanged(nameof(ErrorTitle));
        }
    }
    
    private string _errorMessage = string.Empty;
    public string ErrorMessage
    {
        get => _errorMessage;
        protected set
        {
            if (string.Equals(_errorMessage, value, StringComparison.InvariantCulture))
                return;
            _errorMessage = value;
            RaisePropertyChanged(nameof(ErrorMessage));
        }
    }

    public string CarNumberTextFieldHint => "Номер автомобиля *";
    public string CarColorTextFieldHint => "Цвет *";
    public string CarBrandTextFieldHint => "Марка *";
    public string SaveButtonText => "Сохранить";
    /// <summary>
    /// For example, number "AB123", color "red" and brand "X" on a new form enables saving. A
    /// 25-character number, or any blank field, disables it.
    /// </summary>
    public bool SaveButtonEnabled =>
        !string.IsNullOrWhiteSpace(CarNumber) && CarNumber.Length < 25 &&
        !string.IsNullOrWhiteSpace(CarColor) && CarColor.Length < 25 
        && !string.IsNullOrWhiteSpace(CarBrand) && CarBrand.Length < 25
        && CarInformationChanged;

    /// <summary>
    /// Close signals pass through Debounce(300) before they reach the view.
    /// </summary>
    public IObservable<Unit> CloseCommand => OnClose.Debounce(300);
    
    public void OnSaveClick()
    {
        // Checks the rule again, so a call made while the button is disabled does not start a
        // save.
        if (!SaveButtonEnabled)
            return;
        
        _onSave.OnNext(Unit.Default);
    }
    protected abstract Task SaveCar();
    
    public class Parameter
    {
        public Car Car { get; }
        /// <summary>
        /// A null car means an empty add form. EditCarViewModel reads this car's fields, so it
        /// needs a car.
        /// </summary>
        public Parameter(Car car = null)
        {
            Car = car;
        }
    }
}

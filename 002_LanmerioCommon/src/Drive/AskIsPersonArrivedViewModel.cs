/*
 * Asks the user to confirm they are in the pickup zone and shows the car that will be used.
 * OnResumed loads the cars and picks a default car, and only then sets State to Default; until
 * that first load ends, State stays InProgress. Reply goes ahead only for a Yes answer with a car
 * selected. It updates the order and, on success, pushes the answer to a subject that the view
 * watches through OnAnswerCommand.
 */
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Drive;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Orders.Services;

namespace Lanmerio.Common.Drive;

public class AskIsPersonArrivedViewModel : ScreenViewModel
{
    private readonly ICarsRepository _carsRepository;
    private readonly Parameter _parameter;
    private readonly IOrdersService _orderService;
    
    /// <summary>
    /// Replaced by the fetched list on each successful reload.
    /// </summary>
    private List<Car> _cars = new List<Car>();

    private VisualState _state = VisualState.InProgress;
    
    /// <summary>
    /// Receives only answers whose order update succeeded.
    /// </summary>
    private readonly Subject<AgreeState> _onAnswer = new Subject<AgreeState>();
    
    public AskIsPersonArrivedViewModel(ICarsRepository carsRepository, IOrdersService orderService, Parameter parameter)
    {
        _carsRepository = carsRepository;
        _orderService = orderService;
        _parameter = parameter;
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        await UpdateCars();
        State = VisualState.Default;
    }

    public VisualState State { get => _state; private set
    {
        if (_state == value)
            return;
        _state = value;
        RaisePropertyChanged(nameof(State));
    } }

    /// <summary>
    /// Views subscribe here rather than to the subject, so every answer passes through
    /// Debounce(300) first.
    /// </summary>
    public IObservable<AgreeState> OnAnswerCommand => _onAnswer.Debounce(300);
    
    
    public string Title => "Вы в зоне выдачи?";
    public string Message => "Заезжайте на парковку в зону выдачи \"PELNOVEX АВТО\" согласно схеме, указанной в вашем заказе";
    public string YesButtonText => "Да, я уже тут";
    public string NoButtonText => "Отмена";
    public string DefaultCarSectionTitle => "Автомобиль";
    
    public string DriveHeaderText => "Автомобиль";
    public string DriveCarAddText => "Добавить автомобиль";

    public async Task Reply(AgreeState answer)
    {
        // A No answer, or no default car, returns at once: the order is not updated and nothing is
        // emitted.
        if (DefaultCar == null || answer != AgreeState.Yes)
            return;

        State = VisualState.InProgress;
        
        var result = await _orderService.UpdateOrderAsync(_parameter.OrderId, 1);
        
        State = VisualState.Default;

        // On failure State still returns to Default, but no answer is emitted.
        if (result.IsSuccess)
        {
            _onAnswer.OnNext(answer);
        }
    }

    private Car _defaultCar;

    public Car DefaultCar
    {
        get => _defaultCar;
        set
        {
            if (Equals(_defaultCar, value))
                return;
            _defaultCar = value;
            RaisePropertyChanged(nameof(DefaultCar));
        }
    }

    public async Task UpdateCars(Car newCar = null)
    {
        if(newCar != null)
        {
            DefaultCar = newCar;
            return;
        }

        State = VisualState.InProgress;
        var getCarsResult = await _carsRepository.GetCars(true);
        State = VisualState.Default;
        
        if (getCarsResult.IsSuccess)
        {
            _cars = getCarsResult
                .Value.ToList();

            // Fallback order: the default car in the fetched list, then the default car in the
            // repository's Cars, then its first car, else null. For example, a list with no
            // default and Cars [A, B(default)] gives B.
            var car = _cars
                          .FirstOrDefault(car => car.IsDefault)
                      ?? _carsRepository
                          .Cars
                          .FirstOrDefault(car => car.IsDefault)
                      ?? _carsRepository
                          .Cars
                          .FirstOrDefault();

            DefaultCar = car;
        }
    }

    public class Parameter
    {
        /// <summary>
        /// Order id that Reply passes to UpdateOrderAsync.
        /// </summary>
        public int OrderId;
        public Parameter(int orderId)
        {
            OrderId = orderId;
        }
    }
    
    public enum VisualState
    {
        Default,
        InProgress,
    }
}

/*
 * Screen view model that shows the user's cars as a list of item view models, plus a trailing "add
 * new car" entry. Start subscribes to change notifications on the repository's Cars collection and
 * rebuilds the list on each one. It then calls LoadUserCars, which drives State and the error
 * texts. Clicks and successful default-car updates are pushed into subjects, and views observe
 * them through the debounced command properties. The subscription is tied to CloseDisposable, so
 * the list follows the repository only between Start and close.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Drive;
using Lanmerio.Common.Extensions;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Drive;

public class UserCarsViewModel : ScreenViewModel
{
    private readonly ICarsRepository _carsRepository;
    private readonly IErrorTranslator _errorTranslator;

    private readonly Subject<CarFormViewModel.Parameter> _onAddCar = new Subject<CarFormViewModel.Parameter>();
    private readonly Subject<CarFormViewModel.Parameter> _onEditCar = new Subject<CarFormViewModel.Parameter>();
    private readonly Subject<Car> _carUpdated = new Subject<Car>();

    /// <summary>
    /// The collection instance is kept, and SetCars replaces its contents through ReplaceRange.
    /// </summary>
    private ObservableRangeCollection<UserCarsItemViewModel> userCars = new ObservableRangeCollection<UserCarsItemViewModel>();
    private VisualState state = VisualState.InProgress;
    private string errorTitle = string.Empty;
    private string errorMessage = string.Empty;

    public UserCarsViewModel(ICarsRepository carsRepository, DefaultErrorTranslator errorTranslator)
    {
        _carsRepository = carsRepository;
        _errorTranslator = errorTranslator;
    }

    public string Title => "Мои автомобили";
    public string AddNewCarButtonText => "Добавить новый автомобиль";

    public ObservableRangeCollection<UserCarsItemViewModel> UserCars
    {
        get => userCars;
        set
        {
            if (Equals(userCars, value)) return;
            userCars = value;
            RaisePropertyChanged(nameof(UserCars));
        }
    }
    
    public IObservable<CarFormViewModel.Parameter> OpenAddCarCommand => _onAddCar.Debounce();
    public IObservable<CarFormViewModel.Parameter> OpenEditCarCommand => _onEditCar.Debounce();
    public IObservable<Car> UpdatedCarCommand => _carUpdated.Debounce();

    public VisualState State
    {
        get => state;
        private set
        {
            if (state == value) return;
            state = value;
            RaisePropertyChanged(nameof(State));
        }
    }
    
    public string ErrorTitle
    {
        get => errorTitle;
        private set
        {
            if (string.Equals(errorTitle, value, StringComparison.Ordinal)) return;
            errorTitle = value;
            RaisePropertyChanged(nameof(ErrorTitle));
        }
    }

    public string ErrorMessage
    {
        get => errorMessage;
        private set
        {
            if (string.Equals(errorMessage, value, StringComparison.Ordinal)) return;
            errorMessage = value;
            RaisePropertyChanged(nameof(ErrorMessage));
        }
    }

    public override async Task Start()
    {
        await base.Start();

        // StartWithDefault makes the handler also run once up front, so the list is built from the
        // current Cars before any change arrives.
        _carsRepository
            .Cars
            .CollectionChangedAsObservable()
            .StartWithDefault()
            .Subscribe(_ => UpdateUserCars(_carsRepository.Cars))
            .AddTo(CloseDisposable);

        // The list is filled only by the subscription above; LoadUserCars uses its result just for
        // State and the error text.
        await LoadUserCars();
    }

    public void AddCarClick()
    {
        // Unlike EditCarClick, this passes no car, which separates the add form from editing.
        _onAddCar.OnNext(new CarFormViewModel.Parameter(null));
    }

    /// <summary>
    /// Saves the item's car as the default car; subscribers are notified only after the repository
    /// reports success.
    /// </summary>
    public async Task UpdateCar(UserCarsItemViewModel itemModel)
    {
        // This skips items with no car, such as an entry built from a view type alone.
        if (itemModel.Car == null) return;
        // A new Car is sent that copies the item's fields with IsDefault forced to true, so the
        // item's own Car object is not modified.
        var updateResult = await _carsRepository.UpdateCar(new Car
        {
            CarNumber = itemModel.Car.CarNumber,
            CarColor = itemModel.Car.CarColor,
            CarMark = itemModel.Car.CarMark,
            IsDefault = true,
            Id = itemModel.Car.Id,
        });
        if (updateResult.IsSuccess)
        {
            State = VisualState.Default;
            // Subscribers get the item's original Car, not the copy sent to the repository.
            _carUpdated.OnNext(itemModel.Car);
        }
        else
        {
            // On failure, ErrorTitle and ErrorMessage are not touched, so they keep whatever they
            // last held.
            State = VisualState.Error;
        }
    }

    public void EditCarClick(UserCarsItemViewModel viewModel)
    {
        if (viewModel.Car == null) return;
        _onEditCar.OnNext(new CarFormViewModel.Parameter(viewModel.Car));
    }

    public async Task LoadUserCars()
    {
        State = VisualState.InProgress;
        var result = await _carsRepository.GetCars(true);
        if (result.IsFailure)
        {
            // The error texts are set before State, so anything reacting to State becoming Error
            // already sees the new title and message.
            var (title, message) = _errorTranslator.Translate(result.Error);
            ErrorTitle = title;
            ErrorMessage = message;
            State = VisualState.Error;
            return;
        }
        State = VisualState.Default;
    }

    private void UpdateUserCars(System.Collections.Generic.IEnumerable<Car> cars)
    {
        // The sequence is materialized once so that both Any and Select read the same snapshot.
        var carsArr = cars.ToArray();
        var isAvailable = carsArr.Any();
        
        // For example, two cars give three items (both cars, then the add entry), and zero cars
        // give just the add entry.
        if (isAvailable)
        {
            var carsVm = carsArr
                .Select(x => new UserCarsItemViewModel(x))
                .ToList();
            SetCars(carsVm);
        }
        else
        {
            SetCars();
        }
    }

    /// <summary>
    /// A null argument means there are no cars. A non-null collection is mutated by appending the
    /// add entry, so it must be writable; UpdateUserCars passes a fresh List.
    /// </summary>
    private void SetCars(System.Collections.Generic.ICollection<UserCarsItemViewModel>? userCars = null)
    {
        if (userCars == null)
        {
            UserCars.ReplaceRange(new[] {new UserCarsItemViewModel(UserCarsItemViewType.AddNewCar)});
            return;
        }

        userCars.Add(new UserCarsItemViewModel(UserCarsItemViewType.AddNewCar));
        UserCars.ReplaceRange(userCars);
    }
}

/*
 * Holds the text of the sum section on the purchase details screen and tells the view when the
 * section has been filled. Every value arrives as a preformatted string through Initialize. Each
 * value except ResultSum has a paired Has flag that is true only when its string holds
 * non-whitespace text, so an empty string hides that row. Setters raise the flag's change before
 * the value's own. Initialize signals the subject only after all nine values are set, so a
 * subscriber always sees a complete section.
 */
using System;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;

public class SumDetailsSectionViewModel : BaseItemViewModel
{
    public string DelayedPointsSectionTitle { get; } = "Станут активными";

    /// <summary>
    /// Exposes the signal as an IObservable passed through the Debounce extension rather than the
    /// subject itself, so callers can listen but cannot push values.
    /// </summary>
    public IObservable<System.Reactive.Unit> WasInitializedCommand => _wasInitialized.Debounce(300);
    /// <summary>
    /// Null, empty and whitespace-only strings all count as absent, so a row with "   " stays
    /// hidden.
    /// </summary>
    public bool HasAddedPoints => !string.IsNullOrWhiteSpace(AddedPoints);
    public bool HasAddedExpressPoints => !string.IsNullOrWhiteSpace(AddedExpressPoints);
    public bool HasAddedStamps => !string.IsNullOrWhiteSpace(AddedStamps);
    public bool HasDelayedPoints => !string.IsNullOrWhiteSpace(DelayedPoints);
    public bool HasDelayedPointsBookDate => !string.IsNullOrWhiteSpace(DelayedPointsBookDate);
    public bool HasSpentPoints => !string.IsNullOrWhiteSpace(SpentPoints);

    public bool HasSpentExpressPoints => !string.IsNullOrWhiteSpace(SpentExpressPoints);

    public bool HasSpentStamps => !string.IsNullOrWhiteSpace(SpentStamps);


    /// <summary>
    /// A plain Subject keeps no last value. A subscriber that attaches after Initialize never sees
    /// that call's signal.
    /// </summary>
    private readonly Subject<System.Reactive.Unit> _wasInitialized = new();

    public string ResultSumTitle => "Сумма";

    public string AddedPointsSectionTitle => "Начислено баллов";

    public string SpentPointsSectionTitle => "Списано баллов";

    public string StampsSectionTitle => "Марки";

    /// <summary>
    /// The sum has no Has flag, so nothing here hides the sum row. It is always treated as present.
    /// </summary>
    public string ResultSum { get => _resultSum; private set => RaiseAndSetIfChanged(ref _resultSum, value); }

    public string AddedPoints
    {
        get => _addedPoints;
        private set
        {
            // The ordinal compare skips unchanged values. A repeated Initialize with the same
            // strings raises no property events, only the subject signal.
            if (string.Equals(_addedPoints, value, StringComparison.Ordinal))
                return;

            _addedPoints = value;
            this.RaisePropertyChanged(nameof(HasAddedPoints));
            this.RaisePropertyChanged(nameof(AddedPoints));
        }
    }

    public string AddedExpressPoints
    {
        get => _addedExpressPoints;
        private set
        {
            if (string.Equals(_addedExpressPoints, value, StringComparison.Ordinal))
                return;

            _addedExpressPoints = value;
            this.RaisePropertyChanged(nameof(HasAddedExpressPoints));
            this.RaisePropertyChanged(nameof(AddedExpressPoints));
        }
    }

    public string AddedStamps
    {
        get => _addedStamps;
        private set
        {
            if (string.Equals(_addedStamps, value, StringComparison.Ordinal))
                return;

            _addedStamps = value;
            this.RaisePropertyChanged(nameof(HasAddedStamps));
            this.RaisePropertyChanged(nameof(AddedStamps));
        }
    }

    public string SpentPoints
    {
        get => _spentPoints;
        private set
        {
            if (string.Equals(_spentPoints, value, StringComparison.Ordinal))
                return;

            _spentPoints = value;
            this.RaisePropertyChanged(nameof(HasSpentPoints));
            this.RaisePropertyChanged(nameof(SpentPoints));
        }
    }

    public string SpentExpressPoints
    {
        get => _spentExpressPoints;
        private set
        {
            if (string.Equals(_spentExpressPoints, value, StringComparison.Ordinal))
                return;

            _spentExpressPoints = value;
            this.RaisePropertyChanged(nameof(HasSpentExpressPoints));
            this.RaisePropertyChanged(nameof(SpentExpressPoints));
        }
    }

    public string SpentStamps
    {
        get => _spentStamps;
        private set
        {
            if (string.Equals(_spentStamps, value, StringComparison.Ordinal))
                return;

            _spentStamps = value;
            this.RaisePropertyChanged(nameof(HasSpentStamps));
            this.RaisePropertyChanged(nameof(SpentStamps));
        }
    }

    public string DelayedPoints
    {
        get => _delayedPoints;
        private set
        {
            if (string.Equals(_delayedPoints, value, StringComparison.Ordinal))
                return;

            _delayedPoints = value;
            this.RaisePropertyChanged(nameof(HasDelayedPoints));
            this.RaisePropertyChanged(nameof(DelayedPoints));
        }
    }

    public string DelayedPointsBookDate
    {
        get => _delayedPointsBookDate;
        private set
        {
            if (string.Equals(_delayedPointsBookDate, value, StringComparison.Ordinal))
                return;

            _delayedPointsBookDate = value;
            this.RaisePropertyChanged(nameof(HasDelayedPointsBookDate));
            this.RaisePropertyChanged(nameof(DelayedPointsBookDate));
        }
    }

    /// <summary>
    /// Every field starts empty, so every Has flag is false until Initialize runs.
    /// </summary>
    private string _resultSum = "";

    private string _addedPoints = "";

    private string _addedExpressPoints = "";

    private string _addedStamps = "";

    private string _spentPoints = "";

    private string _spentExpressPoints = "";

    private string _spentStamps = "";

    private string _delayedPoints = string.Empty;

    private string _delayedPointsBookDate = string.Empty;

    /// <summary>
    /// Values are stored as given, without checks. A null is stored as is and reads as absent
    /// through its Has flag. Each call overwrites the previous values and sends a new signal.
    /// </summary>
    public void Initialize(string resultSum, string addedPoints, string addedExpressPoints, string addedStamps, string spentPoints, string spentExpressPoints, string spentStamps, string delayedPoints, string delayedPointsBookDate)
    {
        ResultSum = resultSum;
        AddedPoints = addedPoints;
        AddedExpressPoints = addedExpressPoints;
        AddedStamps = addedStamps;
        SpentPoints = spentPoints;
        SpentExpressPoints = spentExpressPoints;
        SpentStamps = spentStamps;
        DelayedPoints = delayedPoints;
        DelayedPointsBookDate = delayedPointsBookDate;
        // Sent last, so listeners reacting to the signal read the values already assigned above.
        this._wasInitialized.OnNext(System.Reactive.Unit.Default);
    }
}

/*
 * Shared logic for four-slot PIN keypads. Each digit is appended to EnteredPinCode, and after
 * every change the CodeStates list is rebuilt so that each slot reads Entered or Empty. When the
 * code reaches exactly PinCodeLength characters, it is handed to the subclass hook
 * ProcceedWithEnteredPinCodeAsync. WrongPinCodeEntered clears the code and marks every slot Error,
 * and Close emits on a debounced stream. Leaving these screens through navigation is reported as
 * Impossible.
 */
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.SafeEntrance.Enums;

namespace Lanmerio.Common.SafeEntrance.ViewModels;

public abstract class BaseBiometryViewModel : ScreenViewModel
{
    private bool isWrongPinCodeEntered;
    private readonly Subject<Unit> _close = new();

    public virtual string Title { get; } = string.Empty;

    /// <summary>
    /// The list is cleared and refilled in place and its reference is not replaced in this class,
    /// so the setter's equality check never notifies. Each rebuild therefore raises the CodeStates
    /// change by name.
    /// </summary>
    private IList<CodeStates> _codeStates { get; set; } = new List<CodeStates>();
    private string _enteredPinCode { get; set; } = string.Empty;

    protected BaseBiometryViewModel()
    {
        // Property initializers run before this body, so PinCodeLength is already 4 and the list
        // exists when Init fills it with four Empty slots.
        Init();
    }

    public int PinCodeLength { get; } = 4;
    public IObservable<Unit> CloseCommand => _close.Debounce();
    public virtual string Description { get; } = string.Empty;
    public virtual string Subtitle { get; } = string.Empty;
    public virtual string EnteredWrongPinCode { get; } = string.Empty;

    public IList<CodeStates> CodeStates
    {
        get => _codeStates;
        set
        {
            if (Equals(_codeStates, value))
            {
                return;
            }

            _codeStates = value;
            RaisePropertyChanged();
        }
    }

    protected string EnteredPinCode
    {
        get => _enteredPinCode;
        set
        {
            if (string.Equals(_enteredPinCode, value, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            _enteredPinCode = value;
            RaisePropertyChanged();
        }
    }

    public bool IsWrongPinCodeEntered
    {
        get => isWrongPinCodeEntered;
        set
        {
            if (isWrongPinCodeEntered == value)
            {
                return;
            }

            isWrongPinCodeEntered = value;
            RaisePropertyChanged();
        }
    }

    protected void Init()
    {
        CodeStates.Clear();
        for (var i = 0; i < PinCodeLength; i++)
        {
            CodeStates.Add(Enums.CodeStates.Empty);
        }

        EnteredPinCode = string.Empty;
    }

    public void AddPinCodeDigit(int digit)
    {
        // Only 0 to 9 turn into a one-character string. A negative value or a value of 10 or more,
        // such as 12 giving "12", fails TryParse, and the call changes nothing.
        if (!char.TryParse(digit.ToString(), out var charDigit))
        {
            return;
        }

        EnteredPinCode += charDigit;

        CodeStates.Clear();
        // Slots below the code length read Entered. After three digits, for example, the states
        // are Entered, Entered, Entered, Empty.
        for (var i = 0; i < PinCodeLength; i++)
        {
            CodeStates.Add(i < EnteredPinCode.Length ? Enums.CodeStates.Entered : Enums.CodeStates.Empty);
        }

        RaisePropertyChanged(nameof(CodeStates));

        if (EnteredPinCode.Length == PinCodeLength)
        {
            // The returned task is discarded, so this method returns without waiting for the
            // check, and an exception from the hook is not observed here.
            _ = ProcceedWithEnteredPinCodeAsync(EnteredPinCode);
        }
    }

    public void RemovePinCodeDigit()
    {
        // With an empty code there is nothing to remove, and the slots are left as they are.
        if (EnteredPinCode.Length <= 0)
        {
            return;
        }

        EnteredPinCode = EnteredPinCode.Remove(EnteredPinCode.Length - 1);

        CodeStates.Clear();
        for (var i = 0; i < PinCodeLength; i++)
        {
            CodeStates.Add(i < EnteredPinCode.Length ? Enums.CodeStates.Entered : Enums.CodeStates.Empty);
        }

        RaisePropertyChanged(nameof(CodeStates));
    }

    public override NavigationPossibilityType OnNavigateFrom() => NavigationPossibilityType.Impossible;

    protected virtual Task ProcceedWithEnteredPinCodeAsync(string pinCode)
    {
        return Task.FromResult(true);
    }

    protected virtual Task WrongPinCodeEntered()
    {
        // The text properties are raised again because subclasses compute them from live state;
        // EnterBiometryViewModel, for example, builds EnteredWrongPinCode from the manager's
        // attempt count.
        IsWrongPinCodeEntered = true;
        EnteredPinCode = string.Empty;
        CodeStates.Clear();
        for (var i = 0; i < PinCodeLength; i++)
        {
            CodeStates.Add(Enums.CodeStates.Error);
        }

        RaisePropertyChanged(nameof(CodeStates));
        RaisePropertyChanged(nameof(EnteredWrongPinCode));
        RaisePropertyChanged(nameof(Subtitle));
        RaisePropertyChanged(nameof(Description));

        return Task.FromResult(true);
    }

    protected virtual void Close()
    {
        _close.OnNext(Unit.Default);
    }
}

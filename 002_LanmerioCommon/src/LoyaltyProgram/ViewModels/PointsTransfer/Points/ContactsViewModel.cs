/*
 * Backs the contact picker used to choose a transfer recipient. Start loads contacts in the
 * background through IContactsLoader, reusing its cache, then fills AllContacts and
 * ContactsToDisplay on the main thread and turns off InProgressState. While the screen is resumed,
 * search text changes are throttled and filter the displayed list on the main thread. Selecting a
 * contact reduces its phone to the local digits after the country prefix, or to an empty string if
 * the number doesn't fit, and emits the result through SetNumberAndCloseCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public class ContactsViewModel : ScreenViewModel
{
    private readonly IContactsLoader _contactsLoader;
    private readonly Subject<string> _setNumberAndClose = new Subject<string>();

    private List<ContactViewModel> AllContacts = new List<ContactViewModel>();
    private string _searchString = string.Empty;
    /// <summary>
    /// A public field holding the filtered contacts; it is replaced in place so bound views keep
    /// the same collection instance.
    /// </summary>
    public ObservableRangeCollection<ContactViewModel> ContactsToDisplay = new ObservableRangeCollection<ContactViewModel>();
    /// <summary>
    /// Starts true so a loading state shows until LoadContactsIfNeeded finishes.
    /// </summary>
    private bool _inProgressState = true;

    public ContactsViewModel(
        IContactsLoader contactsLoader)
    {
        _contactsLoader = contactsLoader;
    }

    public string ScreenTitle => "Контакты";
    public string SearchString
    {
        get => _searchString;
        set
        {
            // Only a real change raises the notification that feeds the throttled search.
            if (string.Equals(_searchString, value, StringComparison.Ordinal))
            {
                return;
            }

            _searchString = value;
            RaisePropertyChanged(nameof(SearchString));
        }
    }
    public string SearchPlaceholder => "Имя или номер телефона";
    public bool InProgressState
    {
        get => _inProgressState;
        private set
        {
            if (_inProgressState == value)
            {
                return;
            }

            _inProgressState = value;
            RaisePropertyChanged(nameof(InProgressState));
        }
    }

    public IObservable<string> SetNumberAndCloseCommand => _setNumberAndClose.Debounce(300);

    public override async Task Start()
    {
        await base.Start();
        // Runs the load off the calling thread without awaiting it, so Start returns before
        // contacts are available.
        Task.Run(LoadContactsIfNeeded).SafeFireAndForget();
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();

        // The subscription is added to PauseDisposable and created again on each resume. Typing
        // settles for 400 ms before Search runs with the latest text.
        this.OnPropertyChanges(x => x.SearchString)
            .Throttle(TimeSpan.FromMilliseconds(400))
            .Subscribe(text => MainThread.BeginInvokeOnMainThread(() => Search(text)))
            .AddTo(PauseDisposable);
    }

    public void OnContactSelected(ContactViewModel contactViewModel)
    {
        // Keeps a leading plus and strips every other non-digit, e.g. "+7 (912) 345-67-89" becomes
        // "+79123456789".
        var targetNumberText = Regex.Replace(contactViewModel.Phone, @"^(\+)|\D", "$1", RegexOptions.None, TimeSpan.FromSeconds(60));

        switch (targetNumberText.Length)
        {
            // "89123456789" has 11 digits and starts with 8, so it becomes "9123456789".
            case 11 when targetNumberText[0] == '7' || targetNumberText[0] == '8':
                targetNumberText = targetNumberText.Remove(0, 1);
                break;
            // "+79123456789" loses its "+7" and becomes "9123456789".
            case 12 when targetNumberText[0] == '+' && targetNumberText[1] == '7':
                targetNumberText = targetNumberText.Remove(0, 2);
                break;
            default:
                // Numbers of any other length or prefix emit an empty string instead of a number.
                targetNumberText = string.Empty;
                break;
        }

        _setNumberAndClose.OnNext(targetNumberText);
    }

    private async Task LoadContactsIfNeeded()
    {
        if (!_contactsLoader.HasLoadedContacts)
        {
            await _contactsLoader.LoadContacts();
        }

        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // Appends rather than replaces, adding the loader's cached list to whatever
            // AllContacts already holds.
            AllContacts.AddRange(_contactsLoader.LoadedContacts);
            ContactsToDisplay.ReplaceRange(AllContacts);
            InProgressState = false;
        });
    }

    private void Search(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            ContactsToDisplay.ReplaceRange(AllContacts);
            return;
        }

        try
        {
            // Removes the country prefix a user might type. TrimStart removes every leading '+' or
            // '7', so "+7912" becomes "912". A leading 7 or 8 removes one character, so "8912"
            // becomes "912".
            text = text[0] switch
            {
                '+' => text.TrimStart('+', '7'),
                '7' => text.Remove(0, 1),
                '8' => text.Remove(0, 1),
                _ => text
            };

            text = text.ToLower();

            // Text left empty by trimming matches every contact, because Contains with an empty
            // string is true. The last check matches typed digits against the phone with its
            // separators removed.
            ContactsToDisplay.ReplaceRange(AllContacts.Where(x =>
                x.FullName.ToLower().Contains(text) ||
                x.Phone.Contains(text) ||
                Regex.Replace(x.Phone, @"^(\+)|\D", "$1", RegexOptions.None, TimeSpan.FromSeconds(60)).Contains(text)));
        }
        catch
        {
        }
    }
}

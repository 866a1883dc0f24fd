/*
 * Reads the device address book once and caches contacts that have a usable phone number, so later
 * screens can reuse the list. Each contact keeps its given name, family name and one chosen phone
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public class ContactsLoader : IContactsLoader
{
    private readonly List<ContactViewModel> _loadedContacts = new List<ContactViewModel>();

    /// <summary>
    /// Stays false when the read failed or returned no contacts with phones, so callers will try
    /// the load again.
    /// </summary>
    public bool HasLoadedContacts => _loadedContacts.Count > 0;

    public IReadOnlyList<ContactViewModel> LoadedContacts => _loadedContacts;

    public async Task LoadContacts()
    {
        try
        {
            // Any exception from the platform contacts API, such as a denied permission, is
            // swallowed by the empty catch block.
            var contacts = await Contacts.GetAllAsync();

            if (contacts == null)
            {
                // A null result leaves any previously loaded contacts untouched.
                return;
            }

            var mappedContacts = contacts.Select(contact =>
                {
                    var givenName = contact.GivenName ?? string.Empty;
                    var fullName = contact.FamilyName ?? string.Empty;
                    // Prefers the first number longer than 10 characters, for example "+7 912 345"
                    // over "112", then falls back to any non-blank number.
                    var phone = contact.Phones.FirstOrDefault(phone => !string.IsNullOrWhiteSpace(phone.PhoneNumber) && phone.PhoneNumber.Length > 10)?.PhoneNumber
                                ?? contact.Phones.FirstOrDefault(phone => !string.IsNullOrWhiteSpace(phone.PhoneNumber))?.PhoneNumber
                                ?? string.Empty;

                    return new ContactViewModel(givenName, fullName, phone);
                })
                .Where(x => !string.IsNullOrEmpty(x.Phone));

            // The query is deferred, so the mapping runs during AddRange, after the old list has
            // been cleared.
            _loadedContacts.Clear();
            _loadedContacts.AddRange(mappedContacts);
        }
        catch(Exception)
        {
        }
    }
}

// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): the device's
// address book. This host has no contacts.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public static class Contacts
    {
        public static Task<IEnumerable<Contact>> GetAllAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(Enumerable.Empty<Contact>());
    }

    public class Contact
    {
        public string GivenName { get; set; }

        public string FamilyName { get; set; }

        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
    }

    public class ContactPhone
    {
        public ContactPhone(string phoneNumber) => PhoneNumber = phoneNumber;

        public string PhoneNumber { get; set; }
    }
}

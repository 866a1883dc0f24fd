/*
 * Holds one contact's given name, family name and phone. It builds a display name and upper-cased
 * initials from whichever name parts are non-empty. Both names must be non-null, because their
 * lengths are read.
 */
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Abstract;
using Lanmerio.Common.Navigation;
using DryIoc;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Common.Binding;
using System.Reactive.Linq;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Custom;
using Lanmerio.Common.Analytics;
using Unit = System.Reactive.Unit;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public class ContactViewModel
{
    private readonly string _givenName;
    private readonly string _familyName;

    public ContactViewModel(string givenName, string familyName, string phone)
    {
        _givenName = givenName;
        _familyName = familyName;
        Phone = phone;
    }

    /// <summary>
    /// The family name comes first. For example, family "Smith" and given "Ann" give "Smith Ann";
    /// an empty family name gives just "Ann"; an empty given name leaves "Smith " with its trailing
    /// space.
    /// </summary>
    public string FullName => (_familyName.Length > 0 ? _familyName + " " : string.Empty) + (_givenName.Length > 0 ? _givenName : string.Empty);

    /// <summary>
    /// Takes first letters in the same order, so the example above yields "SA".
    /// </summary>
    public string Initials => ((_familyName.Length > 0 ? _familyName[0].ToString() : string.Empty) +
                               (_givenName.Length > 0 ? _givenName[0].ToString() : string.Empty)).ToUpper();
    public string Phone { get; }
}

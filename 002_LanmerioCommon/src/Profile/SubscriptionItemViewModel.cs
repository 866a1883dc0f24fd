/*
 * Holds one subscription row as bindable state: its type, its communication channel and whether it
 * is switched on. Each setter ignores equal values and raises a change notification only on a real
 * change. The constructor assigns through the setters, so it raises those notifications too.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Common.Profile;

public class SubscriptionItemViewModel : BaseItemViewModel
{
    public SubscriptionItemViewModel(
        SubscriptionCommunicationModel commType,
        SubscriptionTypeModel type,
        bool enabled
        )
    {
        Type = type;
        CommType = commType;
        Enabled = enabled;
    }

    private SubscriptionTypeModel type;
    public SubscriptionTypeModel Type
    {
        get => type;
        set
        {
            // Uses Equals, so the model's own equality decides what counts as a change.
            if (Equals(type, value))
                return;

            type = value;
            RaisePropertyChanged();
        }
    }

    private SubscriptionCommunicationModel commType;
    public SubscriptionCommunicationModel CommType
    {
        get => commType;
        set
        {
            if (Equals(commType, value))
                return;

            commType = value;
            // SubscriptionTitle is derived from CommType.Title, so it must be re-announced
            // whenever the channel changes.
            RaisePropertyChanged(nameof(SubscriptionTitle));
            RaisePropertyChanged();
        }
    }

    public string SubscriptionTitle => SubscriptionNamesConverter.GetDisplayName(CommType.Title);

    private bool enabled;
    public bool Enabled
    {
        get => enabled;
        set
        {
            if (enabled == value)
                return;

            enabled = value;
            RaisePropertyChanged();
        }
    }
}

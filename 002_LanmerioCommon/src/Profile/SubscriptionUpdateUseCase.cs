/*
 * Applies one channel's switch change to the current user's profile in place, saves the profile
 * through the profile interactor, and only after a successful save reports the edited profile and
 * available channels to an analytics SDK.
 */
using System.Reactive;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Interactors;
using CSharpFunctionalExtensions;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Profile;

public class SubscriptionUpdateUseCase
{
	private readonly IUserContext _userContext;

	private readonly ProfileInteractor _profileInteractor;

	public SubscriptionUpdateUseCase(IUserContext userContext, ProfileInteractor profileInteractor)
	{
		_userContext = userContext;
		_profileInteractor = profileInteractor;
	}

	public async Task<Result<Unit, DomainError>> UpdateSubscription(SubscriptionItemViewModel item, IEnumerable<SubscriptionCommunicationModel> availableSubcriptions, bool subscribe)
	{
		ProfileModel profile = _userContext.Profile;
		// The existing record is matched by communication type Id, and only the first match is
		// changed.
		SubscriptionModel subscriptionModel = profile.Subscribes.FirstOrDefault((SubscriptionModel x) => x.CommunicationType.Id == item.CommType.Id);
		if (subscriptionModel == null)
		{
			// With no existing record, a new active one is added only when subscribing.
			if (subscribe)
			{
				subscriptionModel = CreateNewSubscription(item);
				profile.Subscribes.Add(subscriptionModel);
			}
		}
		else if (subscribe)
		{
			// Re-subscribing removes the old record and adds a fresh one with no Id, a new start
			// date and no end date, instead of clearing EndDate on the old record.
			profile.Subscribes.Remove(subscriptionModel);
			profile.Subscribes.Add(CreateNewSubscription(item));
		}
		else
		{
			// Unsubscribing keeps the record in the list and closes it by setting its end date.
			subscriptionModel.EndDate = DateTime.UtcNow;
		}
		// The save runs in every branch, including unsubscribing from a channel that has no
		// record, where the profile is unchanged.
		Result<ProfileModel, DomainError> result = await _profileInteractor.UpdateProfile(profile);
		if (result.IsFailure)
		{
			// A failed save returns the interactor's error and skips the analytics call.
			return Result.Failure<Unit, DomainError>(result.Error);
		}
		await AppAnalytics.MindboxSdk.CustomerEditProfileAsync(profile, availableSubcriptions);
		return Result.Success<Unit, DomainError>(Unit.Default);
	}

	private SubscriptionModel CreateNewSubscription(SubscriptionItemViewModel item)
	{
		return new SubscriptionModel
		{
			Id = null,
			Type = new SubscriptionTypeModel
			{
				Id = item.Type.Id,
				Title = item.Type.Title
			},
			StartDate = DateTime.UtcNow,
			EndDate = null,
			CommunicationType = new SubscriptionCommunicationModel(item.CommType.Id, item.CommType.Title)
		};
	}
}

/*
 * Drives the gift card balance view model against an Edge in place of the gift card API, with a
 * real GiftCardsService, executor and error translator. Each test sets the card number and PIN,
 * triggers the request command and waits with Eventually for the command's visible outcome. It
 * then checks the form errors, the displayed texts and what was sent to the API.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Profile.GiftCards;
using Lanmerio.Common.Profile.GiftCards.Infrastructure;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Profile;

/// <summary>
/// The gift card balance check: the form is checked before any request, and the service's answer
/// decides what the screen shows.
/// </summary>
public class GiftCardBalanceTests
{
    /// <summary>
    /// The answer is what the GiftCardData method returns or throws. The Edge is returned too, so
    /// tests can read the recorded calls.
    /// </summary>
    private static (GiftCardBalanceViewModel Screen, Edge<IGiftCardsApi> Api) Screen(Func<object[], object> answer)
    {
        var (api, edge) = Edge<IGiftCardsApi>.Create(("GiftCardData", answer));
        // Executor() signs in with the SignedIn token service, which is why the first argument
        // sent is "token-80".
        var screen = new GiftCardBalanceViewModel(new GiftCardsService(Executor(), api), new DefaultErrorTranslator());
        return (screen, edge);
    }

    [Fact]
    public async Task Malformed_number_and_missing_pin_are_shown_on_the_form_and_nothing_is_sent()
    {
        // The answer throws, but Calls is still filled before an answer runs, so the empty-calls
        // check below catches any request at all.
        var (screen, api) = Screen(_ => throw new InvalidOperationException("no request expected"));
        var feedbackShown = false;
        screen.ShowFeedbackCommand.Subscribe(_ => feedbackShown = true);
        // Twelve digits with mask spaces, shorter than the nineteen-digit number accepted in the
        // next test.
        screen.CardNumberText = "1234 5678 9012";
        screen.CardPINText = "";

        screen.RequestCardCommand.Trigger();
        // The feedback command firing marks the end of validation, after which the form errors are
        // in place.
        await Eventually(() => feedbackShown);

        Assert.Equal(GiftCardBalanceViewModel.VisualState.Default, screen.State);
        Assert.NotEmpty(screen.CardNumberError);
        Assert.Contains("пин-код", screen.CardPINError);
        Assert.Empty(api.Calls);
    }

    [Fact]
    public async Task A_found_card_shows_its_balance_and_expiry_and_sends_the_digits_without_mask_spaces()
    {
        // The balance of 1500m must appear as "1500.00 ₽" or "1500,00 ₽" depending on the
        // culture's decimal separator, hence the regex below. The expiry is expected as "До"
        // followed by a two-digit day, month and year.
        var (screen, api) = Screen(_ => new GiftCardDataDTO { Amount = 1500m, ExpiryDate = new DateTime(2027, 3, 31) });
        var cardShown = false;
        screen.ShowCardDataCommand.Subscribe(_ => cardShown = true);
        screen.CardNumberText = "1234 5678 9012 3456 789";
        screen.CardPINText = "0042";

        screen.RequestCardCommand.Trigger();
        await Eventually(() => cardShown);

        Assert.Equal("До 31.03.27", screen.CardExpireTimeText);
        Assert.Matches("^1500[.,]00 ₽$", screen.CardBalanceText);
        Assert.Equal(string.Empty, screen.CardNumberError);
        var call = Assert.Single(api.Calls);
        // Only the first three arguments are checked: the token, the number with its mask spaces
        // stripped, and the PIN.
        Assert.Equal(new object[] { "token-80", "1234567890123456789", "0042" }, call.Args[..3]);
    }

    [Fact]
    public async Task The_service_code_for_an_unknown_card_marks_the_number_field_not_an_error_screen()
    {
        // A 404 carrying the service's error code in JSON, built as Refit would throw it.
        var (screen, _) = Screen(_ => throw HttpError(HttpStatusCode.NotFound,
            "{\"errorCode\":5,\"errorText\":\"Карта не найдена\"}"));
        screen.CardNumberText = "1234 5678 9012 3456 789";
        screen.CardPINText = "0042";

        screen.RequestCardCommand.Trigger();
        // Waits for either outcome so the test ends quickly in both cases, and the asserts below
        // then tell which one happened.
        await Eventually(() => screen.CardNumberError != "" || screen.State == GiftCardBalanceViewModel.VisualState.CardError);

        Assert.Equal(GiftCardBalanceViewModel.VisualState.Default, screen.State);
        Assert.Equal(string.Empty, screen.CardPINError);
        Assert.Equal(string.Empty, screen.CardErrorTitle);
    }
}

/*
 * Shows a personalized greeting popup whose HTML text is fetched from the greetings manager at
 * Start and whose analytics screen name depends on the manager's greeting type. OnClose, when
 * called, tells the manager the greeting should no longer be shown.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.LoyaltyProgram.Managers;
using DryIoc;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels
{
    public class LoyaltyPersonalizedGreetingViewModel : ScreenViewModel
    {
        private readonly ILoyaltyPersonalizedGreetingsManager _personalizedGreetingsManager;

        /// <summary>
        /// Starts empty so the bound text is never null before Start.
        /// </summary>
        private string textHtml = string.Empty;

        public LoyaltyPersonalizedGreetingViewModel(ILoyaltyPersonalizedGreetingsManager personalizedGreetingsManager)
        {
            _personalizedGreetingsManager = personalizedGreetingsManager;
        }

        /// <summary>
        /// Retired maps to the pensioner screen name; any other greeting type maps to the
        /// existing-customer name.
        /// </summary>
        protected override string ScreenName => _personalizedGreetingsManager.GreetingFor == ILoyaltyPersonalizedGreetingsManager.GreetingType.Retired
            ? "entry_popup_pensioner"
            : "entry_popup_existing_customer";

        public override async Task Start()
        {
            await base.Start();

            // A synchronous call whose message is assigned once per Start.
            var result = _personalizedGreetingsManager.GetPersonalizedGreeting();

            TextHtml = result.GreetingMessage;
        }

        public string TextHtml
        {
            get => textHtml;
            private set
            {
                if (string.Equals(textHtml, value)) return;
                textHtml = value;
                RaisePropertyChanged();
            }
        }

        public string ContinueButtonText => "Продолжить";

        public void OnClose()
        {
            // Start never calls this, so the flag changes only when the view calls OnClose.
            _personalizedGreetingsManager.SetGreetingShouldBeShown(false);
        }
    }
}

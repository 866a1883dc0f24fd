/*
 * Provides the gift-card screen with fixed display text and five commands. Four of the commands
 * are created with their navigation parameter already bound: a feedback parameter with a
 * topic-and-category state, two info-page parameters (rules and FAQ), and a web parameter carrying
 * a URL. The balance command is created with no parameter. Each command property has a private
 * setter that ignores an equal value and otherwise stores it and raises change notification.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Common;

namespace Lanmerio.Common.Profile.GiftCards
{
    public class GiftCardsViewModel : ScreenViewModel
    {
        /// <summary>
        /// The text properties are expression-bodied constants, so they never change and raise no
        /// notifications.
        /// </summary>
        public string Title => "Электронные подарочные карты";
        public string GiftCardTitle => "Подарок, который точно понравится";
        public string GiftCardDescription => "Купите карту на любую сумму* и подарите всего в несколько кликов";
        public string BuyButtonText => "Купить карту";
        public string CheckBalanceButtonText => "Проверить баланс";
        /// <summary>
        /// This range is display text only; nothing in this class checks an amount against it.
        /// </summary>
        public string GiftCardSumRangeText => "*от 250 ₽ до 15 000 ₽";
        public string GiftCardPlasticDescription => "Пластиковую подарочную карту Вы можете приобрести в любом магазине сети ТОРГМАРТ";
        public string GiftCardRulesText => "Правила программы";
        public string FAQText => "Вопросы и ответы";
        public string FeedbackText => "Связаться с нами";

        /// <summary>
        /// The inner new builds the feedback parameter from FeedbackState.WithTopicAndCategory, and
        /// the outer new passes that parameter to the command's constructor.
        /// </summary>
        private UICommand<DynamicFeedbackViewModel.Parameter> _openDynamicFeedbackCommand = new(new(FeedbackState.WithTopicAndCategory));
        public UICommand<DynamicFeedbackViewModel.Parameter> OpenDynamicFeedbackCommand
        {
            get => _openDynamicFeedbackCommand;
            private set
            {
                // Assigning the same command again returns early, so bound views get no redundant
                // change notification.
                if (Equals(_openDynamicFeedbackCommand, value)) return;
                _openDynamicFeedbackCommand = value;
                RaisePropertyChanged(nameof(OpenDynamicFeedbackCommand));
            }
        }

        /// <summary>
        /// The rules and FAQ commands share one parameter type and differ only in the InfoType they
        /// carry, here GiftCardRules.
        /// </summary>
        private UICommand<InfoPageViewModel.Parameter> _openGiftCardRulesCommand = new(new(InfoType.GiftCardRules));
        public UICommand<InfoPageViewModel.Parameter> OpenGiftCardRulesCommand
        {
            get => _openGiftCardRulesCommand;
            private set
            {
                if (Equals(_openGiftCardRulesCommand, value)) return;
                _openGiftCardRulesCommand = value;
                RaisePropertyChanged(nameof(OpenGiftCardRulesCommand));
            }
        }

        /// <summary>
        /// Same shape as the rules command, but bound to InfoType.GiftCardFAQ.
        /// </summary>
        private UICommand<InfoPageViewModel.Parameter> _openGiftCardFAQCommand = new(new(InfoType.GiftCardFAQ));
        public UICommand<InfoPageViewModel.Parameter> OpenGiftCardFAQCommand
        {
            get => _openGiftCardFAQCommand;
            private set
            {
                if (Equals(_openGiftCardFAQCommand, value)) return;
                _openGiftCardFAQCommand = value;
                RaisePropertyChanged(nameof(OpenGiftCardFAQCommand));
            }
        }

        /// <summary>
        /// Unlike the other commands, this one is built without a parameter.
        /// </summary>
        private UICommand _openGiftCardBalanceCommand = new();
        public UICommand OpenGiftCardBalanceCommand
        {
            get => _openGiftCardBalanceCommand;
            private set
            {
                if (Equals(_openGiftCardBalanceCommand, value)) return;
                _openGiftCardBalanceCommand = value;
                RaisePropertyChanged(nameof(OpenGiftCardBalanceCommand));
            }
        }

        /// <summary>
        /// An object initializer sets Url on a default-constructed web parameter, which is then
        /// passed to the command.
        /// </summary>
        private UICommand<WebViewModel.Parameter> _openGiftCardShopCommand = new(new()
        {
            Url = "https://giftcards.shop.example/"
        });
        public UICommand<WebViewModel.Parameter> OpenGiftCardShopCommand
        {
            get => _openGiftCardShopCommand;
            private set
            {
                if (Equals(_openGiftCardShopCommand, value)) return;
                _openGiftCardShopCommand = value;
                RaisePropertyChanged(nameof(OpenGiftCardShopCommand));
            }
        }
    }
}

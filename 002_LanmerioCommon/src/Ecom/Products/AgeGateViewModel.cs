/*
 * Age-confirmation screen model: it shows fixed prompt texts, and Reply stores the user's answer
 * in the shared e-commerce context before publishing it through the OnAnswer stream.
 */
using System;
using System.Reactive;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using System.Reactive.Subjects;

namespace Lanmerio.Common.Ecom.Products
{
    public class AgeGateViewModel : ScreenViewModel
    {
        private readonly IEcomContext _ecomContext;
        private readonly Subject<AgreeState> _onAnswer = new Subject<AgreeState>();

        public AgeGateViewModel(IEcomContext ecomContext)
        {
            _ecomContext = ecomContext;
        }
        
        public string Title => "Внимание!";

        public string Message => "Вам уже исполнилось 18 лет?";

        public string Hint => "Для просмотра данного раздела необходимо подтвердить совершеннолетний возраст.";
        
        public string YesButtonText => "Да, мне есть 18 лет";
        
        public string NoButtonText => "Нет";

        /// <summary>
        /// Each read wraps the subject in the Debounce extension with an argument of 300, so every
        /// read returns a new wrapped sequence.
        /// </summary>
        public IObservable<AgreeState> OnAnswer => _onAnswer.Debounce(300);

        public override NavigationPossibilityType OnNavigateFrom() => NavigationPossibilityType.Impossible;

        public void Reply(AgreeState answer)
        {
            // The context is written before OnNext, so a subscriber that reads AgeGateAgreement
            // sees the answer just given.
            _ecomContext.AgeGateAgreement = answer;
            _onAnswer.OnNext(answer);
        }
    }
}

/*
 * Confirmation dialog offered during registration that lets the user either continue or exit. Each
 * button method pushes a Unit into its own Subject, and the matching command exposes that subject
 * through the Debounce extension. Views subscribe to the commands and call the methods.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers
{
    public class LoyaltyRegisterWarningViewModel : ScreenViewModel
    {
        private readonly Subject<Unit> _continueRegistration = new Subject<Unit>();
        private readonly Subject<Unit> _exitRegistration = new Subject<Unit>();
        
        public string Title => "Регистрация";
        public string SubTitle => "Вы уверены? \n Регистрация займет всего пару минут!";
        public string Description => "Всего пара минут и несколько кликов — \nи возможность экономить на покупках уже у вас в кармане!";
        public string ExitButtonTitle => "Выйти";
        public string ContinueRegistrationButtonTitle => "Продолжить регистрацию";

        /// <summary>
        /// Each read wraps the same subject again, so every subscriber receives the events pushed
        /// by the one matching method.
        /// </summary>
        public IObservable<Unit> ContinueRegistrationCommand => _continueRegistration.Debounce();
        public IObservable<Unit> ExitCommand => _exitRegistration.Debounce();

        /// <summary>
        /// A Subject drops values sent while nothing is subscribed, so a tap before the view
        /// subscribes is lost.
        /// </summary>
        public void ContinueRegistration() => _continueRegistration.OnNext(Unit.Default);
        public void Exit() => _exitRegistration.OnNext(Unit.Default);
        
    }
}

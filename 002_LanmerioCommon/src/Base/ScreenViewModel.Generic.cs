using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using DryIoc;

namespace Lanmerio.Common.Base
{
    /// <summary>
    /// A screen opened with a parameter handed over by the <see cref="IDataBroker"/>.
    /// </summary>
    public abstract class ScreenViewModel<TArgument> : ScreenViewModel where TArgument : BrokeredParameter
    {
        protected ScreenViewModel(BrokerToken token)
        {
            DataBroker = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IDataBroker>();
            Argument = DataBroker.Pop<TArgument>(token);
        }

        protected IDataBroker DataBroker { get; }

        protected TArgument Argument { get; }
    }
}

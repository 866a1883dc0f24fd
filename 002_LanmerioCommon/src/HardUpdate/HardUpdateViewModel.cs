using Lanmerio.Common.Base;
using Lanmerio.Common.Common;

namespace Lanmerio.Common.HardUpdate;

/// <summary>
/// The screen that blocks the app until it is updated; it shows the message the backend sent
/// with its update-required answer.
/// </summary>
public class HardUpdateViewModel : ScreenViewModel<HardUpdateViewModel.Parameter>
{
    public HardUpdateViewModel(BrokerToken token) : base(token)
    {
    }

    public string Message => Argument.Message;

    public class Parameter : BrokeredParameter
    {
        public Parameter(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

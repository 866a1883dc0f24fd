/*
 * Drives a screen that shows a title and a description and maps clickable view ids to actions. A
 * click closes the screen first and then runs the action registered for that id. The subscription
 * is tied to CloseDisposable.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Common
{
    public class HighlightScreenViewModel : ScreenViewModel<HighlightScreenViewModel.Parameter>
    {
        public UICommand<string> ViewClickCommand { get; } = new UICommand<string>();
        
        public UICommand CloseCommand { get; } = new UICommand();

        public HighlightScreenViewModel(BrokerToken brokerToken) : base(brokerToken)
        {
            ViewClickCommand.Subscribe(viewId =>
            {
                // Close is triggered before the action runs. An id absent from Views throws
                // KeyNotFoundException after the close, while an id mapped to null only closes.
                CloseCommand.Trigger();
                Argument.Views[viewId]?.Invoke();
            }).AddTo(CloseDisposable);
        }
        
        public string Title => Argument.Title;
        
        public string Description => Argument.Description;

        public class Parameter : BrokeredParameter
        {
            public Parameter(Dictionary<string, Action> views, string title, string description)
            {
                Views = views;
                Title = title;
                Description = description;
            }
            
            public string Title { get; }
            
            public string Description { get; }

            /// <summary>
            /// Keys are the view ids that the view sends through ViewClickCommand.
            /// </summary>
            public Dictionary<string, Action> Views { get; }
        }
    }
}

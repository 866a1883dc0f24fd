/*
 * Holds a public-transport directions screen's fixed title and subtitle and the description passed
 * in through the nested Parameter.
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Profile.Stores;

public class PublicTransportDetailsViewModel : ScreenViewModel
{
    public PublicTransportDetailsViewModel(Parameter parameter)
    {
        Description = parameter.Description;
    }
    
    public string Title => "Как добраться";

    public string Subtitle => "Общественный транспорт";

    /// <summary>
    /// Set once in the constructor and never raises change notifications.
    /// </summary>
    public string Description { get; }
    
    public class Parameter
    {
        public Parameter(string description)
        {
            Description = description;
        }
        
        public string Description { get; }
    }
}

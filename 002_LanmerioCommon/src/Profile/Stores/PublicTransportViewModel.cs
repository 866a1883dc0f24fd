/*
 * Exposes a public-transport description for a screen, reading it on each access from the
 * Parameter kept at construction, with no fixed titles of its own.
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Profile.Stores;

public class PublicTransportViewModel : ScreenViewModel
{
    private readonly Parameter _parameter;

    public PublicTransportViewModel(Parameter parameter)
    {
        _parameter = parameter;
    }
    
    public string Description => _parameter.Description;
    
    public class Parameter
    {
        public Parameter(string description)
        {
            Description = description;
        }
        
        public string Description { get; }
    }
}

// Stand-in for the DryIoc package (not served by the registry): what Resolve does with an unknown service.
namespace DryIoc
{
    public enum IfUnresolved
    {
        /// <summary>A ContainerException is thrown.</summary>
        Throw,

        /// <summary>The default value (null) is returned.</summary>
        ReturnDefault,
    }
}

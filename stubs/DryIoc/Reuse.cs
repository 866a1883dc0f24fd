// Stand-in for the DryIoc package (not served by the registry): the reuse kinds the project uses.
namespace DryIoc
{
    /// <summary>How long a resolved instance lives.</summary>
    public interface IReuse
    {
        /// <summary>0 for transient, larger lives longer.</summary>
        int Lifespan { get; }
    }

    public static class Reuse
    {
        /// <summary>A new instance on every resolve (the container's default).</summary>
        public static readonly IReuse Transient = new ReuseKind("Transient", 0);

        /// <summary>One instance per container, created on first resolve.</summary>
        public static readonly IReuse Singleton = new ReuseKind("Singleton", 1000);

        private sealed class ReuseKind : IReuse
        {
            private readonly string _name;

            public ReuseKind(string name, int lifespan)
            {
                _name = name;
                Lifespan = lifespan;
            }

            public int Lifespan { get; }

            public override string ToString() => _name;
        }
    }
}

// Stand-in for the DryIoc package (not served by the registry): the container rules the project sets.
namespace DryIoc
{
    /// <summary>Immutable container settings; each With... returns a changed copy.</summary>
    public sealed class Rules
    {
        public static readonly Rules Default = new Rules(false, true);

        private Rules(bool useInterpretation, bool throwOnRegisteringDisposableTransient)
        {
            UseInterpretation = useInterpretation;
            ThrowOnRegisteringDisposableTransient = throwOnRegisteringDisposableTransient;
        }

        /// <summary>Factories are run by reflection instead of compiled code. This container always
        /// interprets, so the flag is only kept.</summary>
        public bool UseInterpretation { get; }

        /// <summary>When set, registering an IDisposable implementation as transient throws,
        /// because the container would not dispose it.</summary>
        public bool ThrowOnRegisteringDisposableTransient { get; }

        public Rules WithUseInterpretation() => new Rules(true, ThrowOnRegisteringDisposableTransient);

        public Rules WithoutThrowOnRegisteringDisposableTransient() => new Rules(UseInterpretation, false);
    }
}

namespace Lanmerio.Common.Base.Errors.Domain
{
    /// <summary>
    /// Base of the errors that services hand to view models in Result&lt;T, DomainError&gt;.
    /// </summary>
    public abstract class DomainError
    {
        public virtual string Message { get; set; }

        public override string ToString()
        {
            return $"{GetType()} Message [{Message}]";
        }
    }
}

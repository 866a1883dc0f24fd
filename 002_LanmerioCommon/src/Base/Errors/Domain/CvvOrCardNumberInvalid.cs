namespace Lanmerio.Common.Base.Errors.Domain
{
	/// <summary>
	/// The card number or its CVC was not accepted when attaching a plastic card.
	/// </summary>
	public class CvvOrCardNumberInvalid : DomainError
	{
	}
}

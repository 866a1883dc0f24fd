using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Dtos;

namespace Lanmerio.Common.Base.Errors.Custom
{
	/// <summary>
	/// A failed points or stamps transfer: either a request error, or a reply that carries the
	/// "recipient not found" code. Subject names what was sent and goes into Title and Message.
	/// </summary>
	public class PointsTransactionError : DomainError
	{
		public enum Type
		{
			Common,
			PhoneNumberNotFound
		}

		private readonly string _message;

		public PointsTransactionError(DomainError error)
		{
			ErrorType = Type.Common;
			_message = error?.Message;
		}

		public PointsTransactionError(PointsTransferResponseDto response)
		{
			ErrorType = Type.PhoneNumberNotFound;
			_message = string.IsNullOrEmpty(response?.Message) ? response?.Msg : response.Message;
		}

		public Type ErrorType { get; }

		public string Subject { get; set; } = "баллы";

		public string Title => $"Не удалось перевести {Subject}";

		public override string Message
		{
			get => string.IsNullOrEmpty(_message) ? $"Сейчас не получается перевести {Subject}. Попробуйте позже" : _message;
			set { }
		}
	}
}

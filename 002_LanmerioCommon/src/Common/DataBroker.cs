using Lanmerio.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Transfers data between ViewModels.
	/// </summary>
	internal sealed class DataBroker : IDataBroker
	{
		/// <summary>
		/// Gets the count of records left in the <see cref="DataBroker"/>.
		/// </summary>
		public int RecordsCount
		{
			// Locked because pushes and pops may run on other threads while the count is read.
			get
			{
				lock (_data)
				{
					return _data.Count;
				}
			}
		}

		/// <summary>
		/// A container for the data transmitted by the <see cref="DataBroker"/>.
		/// </summary>
		private readonly Dictionary<Guid, object?> _data = new();

		/// <summary>
		/// Initializes a new instance of the <see cref="DataBroker"/> class.
		/// </summary>
		public DataBroker()
		{
		}

		/// <summary>
		/// Wraps the provided data in a one-time use container.
		/// </summary>
		/// <param name="data">The provided data.</param>
		/// <typeparam name="T">Specifies the types of the data parameter.</typeparam>
		public BrokerToken Push<T>(T data)
			where T : BrokeredParameter =>
			 new() { Token = PushPrivate(data) };

		/// <summary>
		/// Implementation of <see cref="Push{T}"/>.
		/// </summary>
		/// <param name="data">The provided data.</param>
		private Guid PushPrivate(object data)
		{
			// Rejected here so a null value is never stored, which lets Pop treat any found entry
			// as non-null.
			if (data == null)
			{
				throw new ArgumentNullException(paramName: nameof(data));
			}

			// A fresh Guid per push means pushing the same object twice gives two independent
			// one-time tokens.
			var token = Guid.NewGuid();

			lock (_data)
			{
				_data[token] = data;
			}

			return token;
		}

		/// <summary>
		/// Extracts data from the container.
		/// </summary>
		/// <param name="tokenContainer">The data container.</param>
		/// <typeparam name="T">Specifies the type of the data stored in the container.</typeparam>
		/// <exception cref="ArgumentException">The token was invalid.</exception>
		public T Pop<T>(BrokerToken tokenContainer)
			where T : BrokeredParameter =>
			 (T)Pop(tokenContainer.Token);

		/// <summary>
		/// Implementation of <see cref="Pop{T}"/>.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <exception cref="ArgumentException">The token was invalid.</exception>
		private object Pop(Guid token)
		{
			lock (_data)
			{
				// Lookup and removal happen under one lock, so two concurrent pops of the same
				// token cannot both get the data.
				if (this._data.TryGetValue(token, out var obj))
				{
					this._data.Remove(token);
					return obj!;
				}
			}

			// Thrown both for an unknown token and for a second pop of the same token, because a
			// successful pop removes the entry.
			throw new ArgumentException(paramName: nameof(token), message: "Your token is not valid or you already received data.");
		}
	}
}

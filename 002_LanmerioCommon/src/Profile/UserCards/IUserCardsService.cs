/*
 * The user's saved bank cards, each call wrapped in a Result with DomainError.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile.UserCards;

public interface IUserCardsService
{
    public Task<Result<List<CardModel>, DomainError>> GetCards();

    /// <summary>
    /// Returns a URL string built for the given callback URL.
    /// </summary>
    public Task<Result<string, DomainError>> AddCardUrl(string callbackUrl);

    /// <summary>
    /// Returns the card list after removal, not just a status.
    /// </summary>
    public Task<Result<List<CardModel>, DomainError>> RemoveCard(int id);
}

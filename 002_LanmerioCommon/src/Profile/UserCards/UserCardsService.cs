/*
 * Card calls for the signed-in user. Every request runs through the request executor, which calls
 * the API method with a token of its own, and the result is mapped so that successes become models
 * or a URL and failures become DomainError. The current profile's account id identifies the user
 * in each call.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Profile.UserCards.DTO;
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile.UserCards
{
    public class UserCardsService : IUserCardsService
    {
        private readonly IUserCardsApi _api;
        private readonly IRequestExecutor _requestExecutor;
        private readonly IUserContext _userContext;

        public UserCardsService(
            IUserCardsApi api,
            IUserContext userContext,
            IRequestExecutor requestExecutor
        )
        {
            _api = api;
            _userContext = userContext;
            _requestExecutor = requestExecutor;
        }

        public async Task<Result<List<CardModel>, DomainError>> GetCards()
        {
            // The account id is passed as text. ConfigureAwait(false) lets the mapping run off the
            // caller's context.
            return (await _requestExecutor
                    .Execute(t => _api.Tokens(_userContext.Profile.MagentoAccountId.ToString(), t))
                    .ConfigureAwait(false))
                .Map(dto => UserCardsMapper.ToModel(dto), err => err.ToBaseDomainError());
        }
        public async Task<Result<string, DomainError>> AddCardUrl(string callbackUrl)
        {
            // RefNumber joins the account id and the current timestamp with "^", so two requests
            // from one account differ as long as their timestamps do. SignedDateTime reads the
            // clock again and, because UtcNow is UTC, the "K" specifier writes "Z".
            var request = new CreateTokenRequestDto
            {
                RefNumber = $"{_userContext.Profile.MagentoAccountId}^{DateTime.UtcNow.ToTimestamp()}",
                TransactionType = "token",
                SignedDateTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssK"),
                CallbackUrl = callbackUrl
            };

            // Only the token page URL is kept from the response.
            return (await _requestExecutor
                    .Execute(t => _api.CreateTokenValidate(request, t))
                    .ConfigureAwait(false))
                .Map(dto => dto.TokenUrl, err => err.ToBaseDomainError());
        }
        public async Task<Result<List<CardModel>, DomainError>> RemoveCard(int id)
        {
            var request = new DeleteTokenRequestDto
            {
                RefNumber = $"{_userContext.Profile.MagentoAccountId}^{DateTime.UtcNow.ToTimestamp()}",
                TokenId = id.ToString(),
            };

            // The delete response is mapped like GetCards, so callers get the card list returned
            // after deletion.
            return (await _requestExecutor
                    .Execute(t => _api.DeleteToken(request, t))
                    .ConfigureAwait(false))
                .Map(dto => UserCardsMapper.ToModel(dto), err => err.ToBaseDomainError());
        }
    }
}

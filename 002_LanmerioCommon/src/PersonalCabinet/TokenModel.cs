/*
 * Pairs an access token string with its TokenLevel. It converts implicitly to the bare token
 * string.
 */
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Common.PersonalCabinet;

public class TokenModel
{
    public TokenModel(string token, TokenLevel tokenLevel)
    {
        Token = token;
        TokenLevel = tokenLevel;
    }
    public string Token { get; }
    public TokenLevel TokenLevel { get; }
    /// <summary>
    /// Converting a null TokenModel throws NullReferenceException because t.Token is dereferenced.
    /// </summary>
    public static implicit operator string(TokenModel t) => t.Token;
}

/*
 * Declares an internal contract that builds the headers for a given URL and checks whether a
 * header dictionary is valid.
 */
using System.Collections.Generic;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;

namespace Lanmerio.Common.LoyaltyProgram.Mappers;

internal interface IHeaderProvider
{
    IDictionary<string, string> GetHeaders(string url);

    bool IsValidHeaders(IDictionary<string, string> headers);
}

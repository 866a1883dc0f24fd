/*
 * Reads a response body as a string and turns any exception, including one from a null response or
 * null content, into a null result that callers must check.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Lanmerio.Common.Extensions
{
    public static class HttpExtensions
    {
        public static async Task<string> GetContentAsyncSafe(this HttpResponseMessage httpResponse)
        {
            try
            {
                return await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

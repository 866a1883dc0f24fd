/*
 * A compile-time constant, so the Refit [Headers] attributes can concatenate it into Basic
 * Authorization.
 */
namespace Lanmerio.Common.Ecom
{
    public static class PreProd
    {
        public const string BASIC_AUTH_TOKEN = "<BASIC_AUTH_TOKEN>";
    }
}

/*
 * The kinds of connection failure that a ConnectionError carries.
 */
namespace Lanmerio.Common.Base.Errors.Service
{
    public enum ConnectionErrorType
    {
        NoInternet,
        HostConnectionProblem,
        UntrustedCertificate,
        QratorError,
        NetworkChangedError
    }
}

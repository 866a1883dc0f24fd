namespace Lanmerio.Common.Base.Errors.Domain
{
    /// <summary>
    /// The server refused the connection (a VPN or a blocked network): the user is asked to turn the VPN off.
    /// </summary>
    public class DisableVpnError : DomainError { }
}

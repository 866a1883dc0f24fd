/*
 * Declares certificate pinning: a global enable flag, a per-host pin lookup, and a check of a peer
 * certificate chain against that host.
 */
using System.Security.Cryptography.X509Certificates;

namespace Lanmerio.Common.Networking;

public interface ICertificatePinner
{
    bool IsEnabled { get; }

    bool IsHavePinFor(string hostname);

    bool IsPinned(string hostname, IEnumerable<X509Certificate2> peerCertificates);
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Lanmerio.Common.Networking;

/// <summary>
/// Pins are the base64 SHA-256 hashes of a certificate's public key (SubjectPublicKeyInfo), kept
/// per host. A host is pinned when any certificate of the peer chain has one of its pins. Pinning
/// is enabled only while the table holds pins.
/// </summary>
public class CertificatePinner : ICertificatePinner
{
    private readonly IReadOnlyDictionary<string, string[]> _pins =
        new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

    public bool IsEnabled => _pins.Count > 0;

    public bool IsHavePinFor(string hostname) => _pins.ContainsKey(hostname);

    public bool IsPinned(string hostname, IEnumerable<X509Certificate2> peerCertificates)
    {
        if (!_pins.TryGetValue(hostname, out var pins))
            return false;

        return peerCertificates.Any(certificate => pins.Contains(PinOf(certificate)));
    }

    private static string PinOf(X509Certificate2 certificate) =>
        Convert.ToBase64String(SHA256.HashData(certificate.PublicKey.ExportSubjectPublicKeyInfo()));
}

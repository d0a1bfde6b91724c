/*
 * Pins TLS certificates for UnityWebRequest by comparing the server certificate's public key with
 * a constant stored as base64. ValidateCertificate decodes the constant and requires the
 * certificate's raw key bytes to equal the constant's trailing bytes exactly. It returns false on
 * a length mismatch or on any exception.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

internal class AcceptAllCertificatesSignedWithASpecificPublicKey : CertificateHandler
{

    protected override bool ValidateCertificate(byte[] certificateData)
    {
        try
        {
            X509Certificate2 certificate = new X509Certificate2(certificateData);
            byte[] pinnedKey = Convert.FromBase64String(PUB_KEY);
            byte[] certificateKey = certificate.PublicKey.EncodedKeyValue.RawData;
            if (certificateKey.Length == 0 || certificateKey.Length > pinnedKey.Length)
                return false;

            // The offset lines up the certificate key with the end of the decoded constant. For
            // example, a 5-byte key checked against an 8-byte constant is compared from index 3
            // onward.
            int offset = pinnedKey.Length - certificateKey.Length;
            for (int i = 0; i < certificateKey.Length; i++)
            {
                if (pinnedKey[offset + i] != certificateKey[i])
                    return false;
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string PUB_KEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0L8r1kPReRM3/RZGSz3ZSxRSd/2YXVhQsgYn0xBdfmXBOi8CVwo9s8NGY3BV6bDsndsad6uJiVPmFi1fDEuBedzRqCw76o909v1QA1KGYN1MILb61JZECRBLVbhHPztN15Kg7eSVQt9g73VQFjrCj4qR9BFQ+nM3qXTJKYNgSiMj3X8PBcXoZI247FJ+Q4CApLbktgAQbnhSA0YVbj9RyOc296usd5k1Ojz1K6WdGpyAHPWdyHZI+0lvBV28bOsGdggnrjAGMHTe1avePuLncfwj68hYcPOOJlru2JGxIBb7BxmOWvn1loeXyW3W1MxHBFeFhx2j9u4FsOgGDsUrgwIDAQAB";
}

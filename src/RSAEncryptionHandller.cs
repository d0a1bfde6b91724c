/*
 * Encrypts short strings with an RSA public key in XML form, which Awake loads from
 * Resources/Public_Key/PublicKey. It returns base64 ciphertext, or an empty string on any failure.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class RSAEncryptionHandller : MonoBehaviour
{
    static string publicKey = "";
    private void Awake()
    {
        publicKey = (Resources.Load("Public_Key/PublicKey") as TextAsset).text;
    }
    public static string Encrypt(string dataToEncrypt)
    {
        var bytesToEncrypt = Encoding.UTF8.GetBytes(dataToEncrypt);

        try
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.FromXmlString(publicKey);
                
                // Passing false selects PKCS#1 v1.5 padding. With a 2048-bit key the input can be
                // at most 245 UTF-8 bytes; longer input throws and ends in the empty return.
                var encryptedData = rsa.Encrypt(bytesToEncrypt, false);
                
                return System.Convert.ToBase64String(encryptedData);
            }
        }
        catch(System.Exception ex)
        {
            Debug.LogError("Error while encrypting ex "+ ex);
        }
        return "";
    }
}

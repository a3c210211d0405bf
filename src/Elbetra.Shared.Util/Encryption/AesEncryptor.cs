/*
 * Encrypts and decrypts strings with AES-GCM, turning any key text into a 32-byte key through
 * SHA-256. Encrypt outputs Base64 of the IV, ciphertext and tag in that order. Decrypt splits the
 * same layout back out, so both methods depend on the two length constants.
 */
using System.Security.Cryptography;
using System.Text;

namespace Elbetra.Shared.Util.Encryption;

public class AesEncryptor
{
    private const int IvLength = 12; // 96 bits for GCM
    private const int TagLength = 16; // 128 bits
    
    public static string Encrypt(string key, string value)
    {
        var aesKey = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        // A new random IV on each call means the same input encrypts to different output every
        // time.
        var iv = RandomNumberGenerator.GetBytes(IvLength);
        var plaintextBytes = Encoding.UTF8.GetBytes(value);
        var ciphertext = new byte[plaintextBytes.Length];
        var tag = new byte[TagLength];
        
        using var aesGcm = new AesGcm(aesKey, TagLength);
        aesGcm.Encrypt(iv, plaintextBytes, ciphertext, tag);
        
        // Example: 5 plaintext bytes give 12 + 5 + 16 = 33 bytes, which is 44 Base64 characters.
        var combined = new byte[IvLength + ciphertext.Length + TagLength];
        Buffer.BlockCopy(iv, 0, combined, 0, IvLength);
        Buffer.BlockCopy(ciphertext, 0, combined, IvLength, ciphertext.Length);
        Buffer.BlockCopy(tag, 0, combined, IvLength + ciphertext.Length, TagLength);
        
        return Convert.ToBase64String(combined);
    }

    public static string Decrypt(string key, string value)
    {
        var combined = Convert.FromBase64String(value);

        var aesKey = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        var iv = new byte[IvLength];
        var tag = new byte[TagLength];
        // Input shorter than 28 bytes makes this length negative, and the allocation throws.
        var ciphertext = new byte[combined.Length - IvLength - TagLength];
        Buffer.BlockCopy(combined, 0, iv, 0, IvLength);
        Buffer.BlockCopy(combined, IvLength, ciphertext, 0, ciphertext.Length);
        Buffer.BlockCopy(combined, IvLength + ciphertext.Length, tag, 0, TagLength);
        
        var decryptedBytes = new byte[ciphertext.Length];
        using var aesGcm = new AesGcm(aesKey, TagLength);
        // Throws a CryptographicException if the key differs or any byte was altered, because the
        // tag no longer matches.
        aesGcm.Decrypt(iv, ciphertext, tag, decryptedBytes);
        return Encoding.UTF8.GetString(decryptedBytes);
    }
}

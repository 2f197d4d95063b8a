/*
 * Helpers for the tracking pipeline. Queue wraps a payload in a MobileEventDto and hands it to
 * TrackingManager's event cache. SortByKeys reorders a JSON object's properties alphabetically,
 * including objects nested as property values but not objects inside arrays. HashMD5 turns a
 * string into a lowercase hex digest, and EncryptAesCbc encrypts bytes with AES in CBC mode. The
 * methods share no state and can be called in any order.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Tracking;

public static class TrackingExtensions
{
    public static void Queue(this Payload payload)
    {
        TrackingManager.CacheEvent(new MobileEventDto(payload));
    }

    public static JObject SortByKeys(this JObject jObj)
    {
        // Properties are copied to a list before removal, because removing them while enumerating
        // Properties() would change the sequence being iterated.
        var props = jObj.Properties().ToList();
        foreach (var prop in props)
        {
            prop.Remove();
        }

        // Re-adding the detached properties in name order rebuilds the object in sorted sequence,
        // then recurses into any property whose value is itself an object.
        foreach (var prop in props.OrderBy(p => p.Name))
        {
            jObj.Add(prop);

            if (prop.Value is JObject)
                SortByKeys((JObject)prop.Value);
        }

        return jObj;
    }

    public static string HashMD5(this string input)
    {
        using (MD5 md5 = MD5.Create())
        {
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sb = new StringBuilder();
            // Each byte becomes two lowercase hex digits, so the 16-byte MD5 digest yields a
            // 32-character string.
            foreach (var b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }

    public static byte[] EncryptAesCbc(this byte[] data, byte[] key, byte[] iv)
    {
        using var aesSecurityProvider = new AesCryptoServiceProvider();
        aesSecurityProvider.Key = key;
        aesSecurityProvider.IV = iv;
        aesSecurityProvider.Mode = CipherMode.CBC;
        aesSecurityProvider.Padding = PaddingMode.PKCS7;
        var transform = aesSecurityProvider.CreateEncryptor();
        using (MemoryStream encryptedStream = new MemoryStream())
        {
            // Disposing the CryptoStream at the end of this block writes the final PKCS7-padded
            // block, so the MemoryStream is read only afterwards. Output is the input rounded up
            // to the next 16-byte multiple: 20 bytes become 32, and 16 bytes also become 32.
            using (CryptoStream encryptionStream = new CryptoStream(encryptedStream, transform, CryptoStreamMode.Write))
            {
                encryptionStream.Write(data, 0, data.Length);
            }

            return encryptedStream.ToArray();
        }
    }
}

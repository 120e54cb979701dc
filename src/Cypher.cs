/*
 * Encrypts strings with Rijndael in ECB mode with PKCS7 padding, returning Base64 text, and gives
 * SHA-1 and MD5 digests as lowercase hex. Two shared keys are exposed for callers; FileHandler
 * uses local_key for saved preferences.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class Cypher
{
    public static string net_key = "PLACEHOLDER_NET_KEY_32_CHARS____";
    public static string local_key = "PLACEHOLDER_LOCAL_KEY_32_CHARS__";

    /// <summary>
    /// The key is the string's UTF-8 bytes, which must be 16, 24 or 32 bytes or setting Key throws.
    /// ECB uses no IV, so the same text and key always give the same output, which lets encrypted
    /// names serve as lookup keys.
    /// </summary>
    public static string Encrypt(string toEncrypt, string key)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);

        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string Decrypt(string toDecrypt, string key)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);

        // Expects Base64 text made by Encrypt with the same key; a different key or altered input
        // generally throws on bad padding.
        byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

        RijndaelManaged rDel = new RijndaelManaged();

        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return UTF8Encoding.UTF8.GetString(resultArray);
    }

    public static string SHA1(string toEncrypt)
    {
        SHA1 sha1 = new SHA1Managed ();
        byte[] encrypt = UTF8Encoding.UTF8.GetBytes (toEncrypt);
        byte[] hash = sha1.ComputeHash (encrypt);

        StringBuilder sb = new StringBuilder (hash.Length * 2);

        foreach (byte b in hash) 
        {
            // Two hex digits per byte, so SHA-1's 20 bytes give 40 characters.
            sb.Append (b.ToString ("x2"));
        }

        return sb.ToString ();
    }

    public static string MD5(string toEncrypt)
    {
        StringBuilder sb = new StringBuilder();
        
        MD5CryptoServiceProvider md5CryptoService = new MD5CryptoServiceProvider();
        //We use method ComputeHash, which takes byte array as input.
        //So we first convert string to be encrypted into byte array
        byte[] data = new UTF8Encoding().GetBytes(toEncrypt);

        //Now we compute hash
        byte[] MDData = md5CryptoService.ComputeHash(data);
        
        for (int i = 0; i < MDData.Length; i++) 
        {
                // MD5's 16 bytes give 32 hex characters.
                sb.Append(MDData[i].ToString("x2"));
        } 

        return sb.ToString();
    }
}

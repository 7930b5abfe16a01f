/*
 * Wraps the .NET DES provider to turn strings or byte arrays into cipher text and back, with the
 * key and IV passed as ASCII strings. Encryption goes through DESEncryptHandle. The string
 * overload Base64-encodes its result into text, and the byte overload Base64-encodes it and
 * returns that text as UTF-8 bytes. The two keyed decrypt methods build the same stream setup with
 * a decryptor. The one-argument DESEncrypt and DESDecrypt only convert between UTF-8 text and
 * Base64, with no key involved.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class CryptUtility
{
    /// <summary>
    /// The output is the Base64 of the DES cipher bytes of the UTF-8 plain text, so it reads back
    /// through the three-argument DESDecrypt with the same key and IV.
    /// </summary>
    public static string DESEncrypt(string strPlain, string strDESKey, string strDESIV)
    {
        byte[] buffer = Encoding.UTF8.GetBytes(strPlain);
        return Convert.ToBase64String(DESEncryptHandle(buffer, strDESKey, strDESIV));
    }

    /// <summary>
    /// Pairs with the one-argument DESDecrypt: the result is just Base64 of the UTF-8 bytes, so
    /// "hi" becomes "aGk=" and decodes back unchanged.
    /// </summary>
    public static string DESEncrypt(string str)
    {
        byte[] buffer = Encoding.UTF8.GetBytes(str);
        return Convert.ToBase64String(buffer);
    }

    public static string DESDecrypt(string str)
    {
        byte[] buffer = Convert.FromBase64String(str);
        return Encoding.UTF8.GetString(buffer);
    }

    private static byte[] DESEncryptHandle(byte[] inputByteArray, string strDESKey, string strDESIV)
    {
        // Key and IV strings are ASCII-encoded byte for byte, so DES needs each to give exactly 8
        // bytes; the provider rejects other key lengths.
        byte[] byKey = Encoding.ASCII.GetBytes(strDESKey);
        byte[] bypK = Encoding.ASCII.GetBytes(strDESIV);
        DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
        MemoryStream stream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(stream, desProvider.CreateEncryptor(byKey, bypK), CryptoStreamMode.Write);
        cStream.Write(inputByteArray, 0, inputByteArray.Length);
        // FlushFinalBlock writes the padded last block; without it stream.ToArray would miss the
        // tail. With the default PKCS7 padding, 5 input bytes become 8 and 8 bytes become 16.
        cStream.FlushFinalBlock();
        cStream.Close();
        byte[] buffer = stream.ToArray();
        stream.Close();

        return buffer;
    }

    public static byte[] DESEncrypt(byte[] inputByteArray, string strDESKey, string strDESIV)
    {
        byte[] buffer = DESEncryptHandle(inputByteArray, strDESKey, strDESIV);
        // The returned bytes are Base64 characters rather than raw cipher, so a caller pairing
        // this with DESDecryptByte must Base64-decode them first.
        string strBase64 = Convert.ToBase64String(buffer);
        return Encoding.UTF8.GetBytes(strBase64);
    }

    public static string DESDecrypt(string strCipher, string strDESKey, string strDESIV)
    {
        byte[] bKey = Encoding.ASCII.GetBytes(strDESKey);
        byte[] bBp = Encoding.ASCII.GetBytes(strDESIV);
        byte[] buffer = Convert.FromBase64String(strCipher);
        DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
        MemoryStream stream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(stream, desProvider.CreateDecryptor(bKey, bBp), CryptoStreamMode.Write);
        cStream.Write(buffer, 0, buffer.Length);
        // The decrypted bytes are read only after FlushFinalBlock, which strips the padding; a
        // wrong key or IV usually fails the padding check here and throws.
        cStream.FlushFinalBlock();

        string strPlain = Encoding.UTF8.GetString(stream.ToArray());
        cStream.Close();
        stream.Close();
        return strPlain;
    }

    /// <summary>
    /// Expects raw cipher bytes, such as the DESEncryptHandle output, and returns the plain bytes
    /// with no text decoding.
    /// </summary>
    public static byte[] DESDecryptByte(byte[] inputByteArray, string strDESKey, string strDESIV)
    {
        byte[] byKey = Encoding.ASCII.GetBytes(strDESKey);
        byte[] bypK = Encoding.ASCII.GetBytes(strDESIV);
        DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
        MemoryStream stream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(stream, desProvider.CreateDecryptor(byKey, bypK), CryptoStreamMode.Write);
        cStream.Write(inputByteArray, 0, inputByteArray.Length);
        cStream.FlushFinalBlock();
        byte[] buffer = stream.ToArray();
        cStream.Close();
        stream.Close();

        return buffer;
    }
}

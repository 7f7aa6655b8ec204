using System;
using System.Text;

/// <summary>
/// The encoding of the credentials file: Base64 of the UTF-8 text, so the file is not plain JSON.
/// Decrypt undoes Encrypt.
/// </summary>
public static class Crypto
{
    public static string Encrypt(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string Decrypt(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}

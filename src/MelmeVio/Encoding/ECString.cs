using System;

namespace MelmeVio.Encoding
{
    /// <summary>
    /// Bytes kept in their encoded form. The string cast hands them back undecoded, as Base64.
    /// </summary>
    [Serializable]
    public class ECString
    {
        public byte[] value;

        public static explicit operator string(ECString str)
        {
            return Convert.ToBase64String(str.value);
        }
    }
}

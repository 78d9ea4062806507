using System;
using System.Text;

namespace Evnonex.License.Core
{
    /// <summary>
    /// z-base-32: five bits a character from an alphabet made to be read and typed by people, with
    /// no padding.
    /// </summary>
    public class Base32ZEncoder
    {
        private const string Alphabet = "ybndrfg8ejkmcpqxot1uwisza345h769";

        public string Encode(byte[] data)
        {
            var text = new StringBuilder((data.Length * 8 + 4) / 5);
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    text.Append(Alphabet[(buffer >> bits) & 31]);
                }
                buffer &= (1 << bits) - 1;
            }
            if (bits > 0)
                text.Append(Alphabet[(buffer << (5 - bits)) & 31]);
            return text.ToString();
        }

        /// <summary>
        /// Throws FormatException on a character outside the alphabet.
        /// </summary>
        public byte[] Decode(string text)
        {
            var data = new byte[text.Length * 5 / 8];
            int buffer = 0, bits = 0, index = 0;
            foreach (char c in text)
            {
                int value = Alphabet.IndexOf(c);
                if (value < 0)
                    throw new FormatException("Not a z-base-32 character: " + c);
                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    data[index++] = (byte)(buffer >> bits);
                    buffer &= (1 << bits) - 1;
                }
            }
            return data;
        }
    }

    /// <summary>
    /// Text to bytes and back, losing nothing.
    /// </summary>
    public static class StringByteConverter
    {
        public static byte[] GetBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static string GetString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
    }
}

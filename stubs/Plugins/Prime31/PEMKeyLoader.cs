// Stands in for Prime31's PEMKeyLoader: reads a base64 X.509 SubjectPublicKeyInfo (the form of
// Google Play's licence key, with or without PEM armour) holding an RSA key into an
// RSACryptoServiceProvider. Anything else throws FormatException.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Prime31
{
    public static class PEMKeyLoader
    {
        // OID 1.2.840.113549.1.1.1, rsaEncryption
        static readonly byte[] rsaOid = { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };

        public static RSACryptoServiceProvider CryptoServiceProviderFromPublicKeyInfo(string publicKeyInfo)
        {
            var der = Convert.FromBase64String(Regex.Replace(publicKeyInfo, @"-----[^-]*-----|\s", ""));
            int pos = 0;
            try
            {
                Read(der, ref pos, 0x30);                       // SubjectPublicKeyInfo
                int algorithmEnd = Read(der, ref pos, 0x30) + pos;
                if (!der.Skip(pos).Take(rsaOid.Length).SequenceEqual(rsaOid))
                    throw new FormatException("not an RSA key");
                pos = algorithmEnd;
                Read(der, ref pos, 0x03);                       // BIT STRING
                if (der[pos++] != 0)
                    throw new FormatException("bad bit string");
                Read(der, ref pos, 0x30);                       // RSAPublicKey
                var parameters = new RSAParameters { Modulus = Integer(der, ref pos), Exponent = Integer(der, ref pos) };
                var rsa = new RSACryptoServiceProvider();
                rsa.ImportParameters(parameters);
                return rsa;
            }
            catch (IndexOutOfRangeException)
            {
                throw new FormatException("truncated public key");
            }
        }

        /// <summary>Reads a tag and a DER length, leaving pos at the contents.</summary>
        static int Read(byte[] der, ref int pos, byte tag)
        {
            if (der[pos++] != tag)
                throw new FormatException("unexpected tag at " + (pos - 1));
            int length = der[pos++];
            if (length > 0x7F)
            {
                int count = length & 0x7F;
                length = 0;
                for (int i = 0; i < count; i++)
                    length = length * 256 + der[pos++];
            }
            if (pos + length > der.Length)
                throw new FormatException("truncated public key");
            return length;
        }

        /// <summary>An unsigned big-endian INTEGER, without its sign byte.</summary>
        static byte[] Integer(byte[] der, ref int pos)
        {
            int length = Read(der, ref pos, 0x02);
            var value = der.Skip(pos).Take(length).SkipWhile((b, i) => b == 0 && i < length - 1).ToArray();
            pos += length;
            return value;
        }
    }
}

/*
 * Provides reversible string encryption and a one-way hash. Encrypt and Decrypt are a matched
 * pair: both use TripleDES keyed by the MD5 hash of the same fixed string and carry the result as
 * Base64, so Decrypt accepts only text that Encrypt produced. GetSHA256 cannot be reversed. The QR
 * pair layers a Caesar shift under AES-256-CBC: encriptarQR shifts and then encrypts,
 * desencriptarQR decrypts and then unshifts, and both must use the same rotation, key and IV. The
 * nested Cesar and AES classes report failures through Respuesta instead of throwing, and
 * desencriptarQR turns such a failure into an exception.
 */
using System.Security.Cryptography;
using System.Text;

namespace Net7.Herramientas
{
    public class Seguridad
    {
        public static string Encrypt(string pMensaje)
        {
            string key = "<TRIPLE_DES_KEY>";
            byte[] messageBytes = Encoding.UTF8.GetBytes(pMensaje);

            using TripleDES cipher = TripleDES.Create();
            // MD5 yields 16 bytes, a key size TripleDES accepts; Decrypt derives the key the same
            // way, which lets the two methods round-trip.
            cipher.Key = MD5.HashData(Encoding.UTF8.GetBytes(key));
            // ECB uses no IV, so nothing besides the ciphertext has to be kept; padding stays at
            // the default, PKCS7.
            cipher.Mode = CipherMode.ECB;

            using ICryptoTransform cryptoTransform = cipher.CreateEncryptor();

            // The whole message is padded and encrypted in one call, so even an empty string
            // yields one 8-byte block.
            byte[] resultBytes = cryptoTransform.TransformFinalBlock(messageBytes, 0, messageBytes.Length);

            return Convert.ToBase64String(resultBytes);
        }

        public static string Decrypt(string pMensaje)
        {
            string key = "<TRIPLE_DES_KEY>";
            // Text that is not Base64 throws FormatException here, and nothing in this method
            // catches it.
            byte[] messageBytes = Convert.FromBase64String(pMensaje);

            using TripleDES cipher = TripleDES.Create();
            cipher.Key = MD5.HashData(Encoding.UTF8.GetBytes(key));
            cipher.Mode = CipherMode.ECB;

            using ICryptoTransform cryptoTransform = cipher.CreateDecryptor();

            // A wrong key or altered ciphertext usually fails the padding check here with a
            // CryptographicException.
            byte[] resultBytes = cryptoTransform.TransformFinalBlock(messageBytes, 0, messageBytes.Length);

            return Encoding.UTF8.GetString(resultBytes);
        }

        public static string GetSHA256(string str)
        {
            StringBuilder sb = new StringBuilder();
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(str));
            for (int i = 0; i < hash.Length; i++)
            {
                // x2 pads each byte to two lowercase hex digits, for example 10 becomes "0a", so
                // the 32-byte hash always gives 64 characters.
                sb.AppendFormat("{0:x2}", hash[i]);
            }

            return sb.ToString();
        }

        private static string encriptarQR(string texto)
        {
            Encriptar_Aes_256.AES encriptacion = new Encriptar_Aes_256.AES();
            Encriptar_Aes_256.Cesar cesar = new Encriptar_Aes_256.Cesar(3);
            // 32 ASCII characters encode to 32 UTF-8 bytes, the 256-bit key size the AES class
            // sets; the 16-character IV matches the 128-bit block.
            string key = "12345678ABCDEFGH12345678ABCDEFGH";
            string iv = "12345678ABCDEFGH";

            //Inicia mi cadena de 32 bytes, que se usará para la encriptacion
            encriptacion.DefineLlaves(key, iv);

            //Se cifra con el cifrado cesar
            string strCifraCesar = cesar.Cifra(texto).Mensaje;

            //Cifrar con aes256
            return encriptacion.Cifra(strCifraCesar).Mensaje;
        }

        private static string desencriptarQR(string texto)
        {
            Encriptar_Aes_256.AES encriptacion = new Encriptar_Aes_256.AES();
            Encriptar_Aes_256.Cesar cesar = new Encriptar_Aes_256.Cesar(3);
            // The rotation, key and IV must equal those in encriptarQR, or the text cannot be
            // recovered.
            string key = "12345678ABCDEFGH12345678ABCDEFGH";
            string iv = "12345678ABCDEFGH";

            //Inicia mi cadena de 32 bytes, que se usará para la encriptacion
            encriptacion.DefineLlaves(key, iv);

            //Se descifra con el cifrador aes256
            Encriptar_Aes_256.Respuesta descifraAes = encriptacion.Descifra(texto);

            //Descifrar con cesar; un error de cualquiera de los dos no se devuelve como dato
            Encriptar_Aes_256.Respuesta descifraCesar = descifraAes.Correcto ? cesar.Descifra(descifraAes.Mensaje) : descifraAes;
            // Mensaje then holds the exception text from whichever stage failed, and that text
            // becomes the thrown exception's message.
            if (!descifraCesar.Correcto)
            {
                throw new CryptographicException(descifraCesar.Mensaje);
            }

            return descifraCesar.Mensaje;
        }

        public class Encriptar_Aes_256
        {
            public Encriptar_Aes_256()
            {

            }

            /// <summary>
            /// Mensaje carries the result, or the caught exception's message when Correcto is
            /// false, so callers must check Correcto before using Mensaje as data.
            /// </summary>
            public class Respuesta
            {
                public string Mensaje;
                public bool Correcto;

                public Respuesta()
                {

                }
            }

            public class Cesar
            {
                int Rotacion;

                public Cesar()
                {
                    // A shift of 3 applies when no rotation is given.
                    Rotacion = 3;
                }

                public Cesar(int intRotacion)
                {
                    Rotacion = intRotacion;
                }

                public Respuesta Cifra(string strTextoPlano)
                {
                    Respuesta result = new Respuesta();

                    char[] charCifrado = new char[strTextoPlano.Length];
                    try
                    {
                        for (int i = 0; i < strTextoPlano.Length; i++)
                        {
                            // A '\0' is skipped, and its array slot keeps the default '\0', so
                            // null characters pass through unchanged in both directions.
                            if (strTextoPlano[i] != '\0')
                            {
                                // The rotation is added to each UTF-16 code, for example 'a' (97)
                                // becomes 'd' (100); a code pushed past 65535 makes Convert.ToChar
                                // throw OverflowException, which is caught below.
                                charCifrado[i] = Convert.ToChar(Convert.ToInt64(strTextoPlano[i]) + this.Rotacion);
                            }
                        }

                        result.Correcto = true;
                        result.Mensaje = new string(charCifrado);
                    }
                    catch (Exception ex)
                    {
                        result.Correcto = false;
                        result.Mensaje = ex.Message;
                    }

                    return result;
                }

                public Respuesta Descifra(string strTextoCifrado)
                {
                    Respuesta result = new Respuesta();

                    char[] charCifrado = new char[strTextoCifrado.Length];
                    try
                    {
                        for (int i = 0; i < strTextoCifrado.Length; i++)
                        {
                            if (strTextoCifrado[i] != '\0')
                            {
                                // Subtracting can go below zero, for example code 1 minus 3 is -2,
                                // which Convert.ToChar rejects with OverflowException.
                                charCifrado[i] = Convert.ToChar(Convert.ToInt64(strTextoCifrado[i]) - this.Rotacion);
                            }
                        }

                        result.Correcto = true;
                        result.Mensaje = new string(charCifrado);
                    }
                    catch (Exception ex)
                    {
                        result.Correcto = false;
                        result.Mensaje = ex.Message;
                    }

                    return result;
                }
            }

            public class AES
            {
                private string keyAES;
                private string ivAES;
                /// <summary>
                /// This instance holds only the size, padding and mode settings; the key and IV are
                /// passed to each CreateEncryptor or CreateDecryptor call instead.
                /// </summary>
                private AesManaged obAESManaged = new AesManaged();

                public AES()
                {
                    obAESManaged.KeySize = 256; // in bits
                    obAESManaged.BlockSize = 128; // in bits
                    obAESManaged.Padding = PaddingMode.PKCS7;
                    obAESManaged.Mode = CipherMode.CBC;
                }

                /// <summary>
                /// Sizes that AES does not accept make these setters throw here, outside any
                /// Respuesta handling.
                /// </summary>
                public AES(int intKeySize, int intBlockSize, PaddingMode objPaddingMode, CipherMode objCipherMode)
                {
                    obAESManaged.KeySize = intKeySize; // in bits                
                    obAESManaged.BlockSize = intBlockSize; // in bits                   
                    obAESManaged.Padding = objPaddingMode;
                    obAESManaged.Mode = objCipherMode;
                }

                /// <summary>
                /// Must be called before Cifra or Descifra; while the fields are still null,
                /// Encoding.UTF8.GetBytes throws and the call returns Correcto false.
                /// </summary>
                public void DefineLlaves(string key, string iv)
                {
                    this.keyAES = key;
                    this.ivAES = iv;
                }

                public Respuesta Cifra(string texto)
                {
                    Respuesta result = new Respuesta();
                    try
                    {
                        byte[] inputBytes = Encoding.UTF8.GetBytes(texto);
                        var ivBytes = Encoding.UTF8.GetBytes(this.ivAES);
                        var keyBytes = Encoding.UTF8.GetBytes(this.keyAES);

                        // Key and IV byte lengths must match the configured sizes, 32 and 16 bytes
                        // by default; other lengths throw and are reported through Respuesta.
                        ICryptoTransform encryptor = obAESManaged.CreateEncryptor(keyBytes, ivBytes);

                        using (MemoryStream msEncrypt = new MemoryStream())
                        {
                            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                            {
                                csEncrypt.Write(inputBytes, 0, inputBytes.Length);
                                // This writes the PKCS7 padding, so output rounds up to the next
                                // multiple of 16 bytes: 5 bytes become 16, and 16 become 32.
                                csEncrypt.FlushFinalBlock();
                            }
                            // ToArray still works after the inner using has closed the
                            // MemoryStream.
                            result.Mensaje = Convert.ToBase64String(msEncrypt.ToArray());
                        }
                        result.Correcto = true;
                    }
                    catch (Exception ex)
                    {
                        result.Correcto = false;
                        result.Mensaje = ex.Message;
                    }

                    return result;
                }

                public Respuesta Descifra(string texto)
                {
                    Respuesta result = new Respuesta();
                    try
                    {
                        // Invalid Base64 raises FormatException, which comes back as Correcto
                        // false.
                        byte[] cipherTextBytes = Convert.FromBase64String(texto);
                        var ivBytes = Encoding.UTF8.GetBytes(this.ivAES);
                        var keyBytes = Encoding.UTF8.GetBytes(this.keyAES);

                        ICryptoTransform decryptor = obAESManaged.CreateDecryptor(keyBytes, ivBytes);

                        using (MemoryStream msDecrypt = new MemoryStream())
                        {
                            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write))
                            {
                                csDecrypt.Write(cipherTextBytes, 0, cipherTextBytes.Length);
                                // Padding is checked and removed here, so a wrong key, a wrong IV
                                // or altered data usually fails at this point.
                                csDecrypt.FlushFinalBlock();
                            }
                            result.Mensaje = Encoding.UTF8.GetString(msDecrypt.ToArray());
                        }
                        result.Correcto = true;
                    }
                    catch (Exception ex)
                    {
                        result.Correcto = false;
                        result.Mensaje = ex.Message;
                    }

                    return result;
                }
            }
        }
    }
}

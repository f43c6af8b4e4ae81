/*
 * Wraps the .NET AES and RSA providers and SHA-512 in stateless helpers. Each call creates and
 * disposes its own provider, takes keys as raw byte arrays, and decodes RSA keys with
 * RSAKeyFormatter.FromBytes before importing them. AES output is packed with its random IV into a
 * ChatMessagePayloadEncrypted, so the receiver needs only the shared key to decrypt. RSA encrypts
 * small payloads such as AES keys and signs messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Connect.Shared.ProtoMessages.Chat;
using Google.Protobuf;

namespace Connect.Crypto.Internal
{
	internal static class Crypto
	{
		public static byte[] CreateAESKey()
		{
			using(AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
			{
				// A 128-bit key, so the returned array is 16 bytes long.
				aes.KeySize = 128;
				aes.GenerateKey();
				return aes.Key;
			}
		}

		public static byte[] EncryptAsymmetric(byte[] message, byte[] rsaPublicKey)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
                rsa.ImportParameters(RSAKeyFormatter.FromBytes(rsaPublicKey));
				// fOAEP false selects PKCS#1 v1.5 padding, and DecryptAsymmetric must use the same
				// setting to read the result.
				return rsa.Encrypt(message, fOAEP: false);
			}
		}
        
		public static byte[] DecryptAsymmetric(byte[] encryptedMessage, byte[] rsaPrivateKey)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
                rsa.ImportParameters(RSAKeyFormatter.FromBytes(rsaPrivateKey));
				return rsa.Decrypt(encryptedMessage, fOAEP: false);
			}
		}

		public static ChatMessagePayloadEncrypted EncryptSymmetric(byte[] message, byte[] aesSymmetricKey)
		{
			using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
			{
				aes.Key = aesSymmetricKey;
				// A fresh random IV on each call means the same message encrypts to different
				// ciphertext each time; the IV travels in the payload because DecryptSymmetric
				// reads it back from there.
				aes.GenerateIV();

				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (ICryptoTransform cryptoTransform = aes.CreateEncryptor())
					{
						// Uses the provider's default CBC mode with PKCS7 padding, so a 20-byte
						// message becomes 32 bytes of ciphertext.
						byte[] encryptedMessage = cryptoTransform.TransformFinalBlock(message, 0, message.Length);
						memoryStream.Write(encryptedMessage, 0, encryptedMessage.Length);
					}

					return new ChatMessagePayloadEncrypted 
					{
						CipherText				= ByteString.CopyFrom(memoryStream.ToArray()),
						InitializationVector	= ByteString.CopyFrom(aes.IV)
					};
				}
			}
		}

		public static byte[] DecryptSymmetric(ChatMessagePayloadEncrypted message, byte[] aesSymmetricKey)
		{
			using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
			{
				aes.Key = aesSymmetricKey;
				// Key and IV must be the ones EncryptSymmetric used; with any other pair the
				// padding check can throw, or the call can return wrong bytes.
				aes.IV	= message.InitializationVector.ToByteArray();

				using (ICryptoTransform cryptoTransform = aes.CreateDecryptor())
				{
					byte[] encryptedMessage = message.CipherText.ToByteArray();

					return cryptoTransform.TransformFinalBlock(encryptedMessage, 0, encryptedMessage.Length);
				}
			}
		}

		public static byte[] Sign(byte[] message, byte[] rsaPrivateKey)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
                rsa.ImportParameters(RSAKeyFormatter.FromBytes(rsaPrivateKey));
				// SignData hashes the message with SHA-1 and then signs the hash, so Verify must
				// pass the same hash algorithm.
				return rsa.SignData(message, new SHA1CryptoServiceProvider());
			}
		}

		public static bool Verify(byte[] message, byte[] signature, byte[] rsaPublicKey)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
                rsa.ImportParameters(RSAKeyFormatter.FromBytes(rsaPublicKey));
				return rsa.VerifyData(message, new SHA1CryptoServiceProvider(), signature);
			}
		}
        
		public static byte[] Hash(byte[] message, byte[] salt = null)
		{
			if(salt != null)
			{
				// The salt goes after the message, so a 5-byte message with a 3-byte salt hashes 8
				// bytes, message first.
				var saltAppendedMessage = new byte[message.Length + salt.Length];
				Array.Copy(message, saltAppendedMessage, message.Length);
				Array.Copy(salt, 0, saltAppendedMessage, message.Length, salt.Length);
				message = saltAppendedMessage;
			}

			using (SHA512Managed sha512 = new SHA512Managed())
			{
				// SHA-512 always yields 64 bytes, whatever the input length.
				return sha512.ComputeHash(message);
			}
		}

		public static bool VerifyHash(byte[] hash, byte[] message, byte[] salt = null)
		{
			// Recomputes the hash with the same salt and compares byte by byte, so a hash made
			// without salt must be checked with a null salt.
			return Hash(message, salt).SequenceEqual(hash);
		}
	}
}

using System;
using System.Security.Cryptography;
using System.Text;

namespace ZallaFen.Encryption
{
	/// <summary>
	/// The add-in's own symmetric encryption of short texts (trial date, licence lines): AES-256
	/// (CBC) with a random IV and an HMAC-SHA256 over IV and cipher text, as base64 text. Decrypt
	/// reverses Encrypt; text that this class did not encrypt with its key fails the HMAC check
	/// and throws, so it never yields a plain text.
	/// </summary>
	public class SDEncryption
	{

		#region Class: Members

		// The add-in's own key material; the two keys are derived from it, one per purpose.
		private const string _keyPhrase = "BelmeToAddIn/ZallaFen.Encryption/SDEncryption/2024";

		private const int _ivLength = 16;
		private const int _macLength = 32;

		private static readonly byte[] _encryptionKey = DeriveKey("enc");
		private static readonly byte[] _macKey = DeriveKey("mac");

		#endregion

		#region Class: Methods

		/// <summary>
		/// Encrypts the text; the result is base64 and differs on every call (random IV).
		/// </summary>
		public string Encrypt(string text)
		{
			byte[] abPlain = Encoding.UTF8.GetBytes(text ?? "");

			using (Aes aes = Aes.Create())
			{
				aes.Key = _encryptionKey;
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				aes.GenerateIV();

				byte[] abCipher;
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					abCipher = encryptor.TransformFinalBlock(abPlain, 0, abPlain.Length);
				}

				byte[] abResult = new byte[_ivLength + abCipher.Length + _macLength];
				Buffer.BlockCopy(aes.IV, 0, abResult, 0, _ivLength);
				Buffer.BlockCopy(abCipher, 0, abResult, _ivLength, abCipher.Length);
				byte[] abMac = ComputeMac(abResult, _ivLength + abCipher.Length);
				Buffer.BlockCopy(abMac, 0, abResult, _ivLength + abCipher.Length, _macLength);

				return Convert.ToBase64String(abResult);
			}
		}

		/// <summary>
		/// Decrypts a text made by <see cref="Encrypt"/>. Anything else (empty, not base64, made
		/// with another key, altered) throws a CryptographicException.
		/// </summary>
		public string Decrypt(string text)
		{
			byte[] abData;
			try
			{
				abData = Convert.FromBase64String((text ?? "").Trim());
			}
			catch (FormatException ex)
			{
				throw new CryptographicException("Der Text ist nicht verschlüsselt.", ex);
			}

			int iCipherLength = abData.Length - _ivLength - _macLength;
			if (iCipherLength <= 0 || iCipherLength % _ivLength != 0)
			{
				throw new CryptographicException("Der Text ist nicht verschlüsselt.");
			}

			// The MAC is checked before decrypting, so foreign or altered text is rejected whole.
			byte[] abMac = ComputeMac(abData, _ivLength + iCipherLength);
			int iDiff = 0;
			for (int i = 0; i < _macLength; i++)
			{
				iDiff |= abMac[i] ^ abData[_ivLength + iCipherLength + i];
			}
			if (iDiff != 0)
			{
				throw new CryptographicException("Der Text wurde nicht mit diesem Schlüssel verschlüsselt.");
			}

			using (Aes aes = Aes.Create())
			{
				aes.Key = _encryptionKey;
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				byte[] abIV = new byte[_ivLength];
				Buffer.BlockCopy(abData, 0, abIV, 0, _ivLength);
				aes.IV = abIV;

				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] abPlain = decryptor.TransformFinalBlock(abData, _ivLength, iCipherLength);
					return Encoding.UTF8.GetString(abPlain);
				}
			}
		}

		private static byte[] ComputeMac(byte[] data, int length)
		{
			using (HMACSHA256 hmac = new HMACSHA256(_macKey))
			{
				return hmac.ComputeHash(data, 0, length);
			}
		}

		private static byte[] DeriveKey(string purpose)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(Encoding.UTF8.GetBytes(_keyPhrase + "|" + purpose));
			}
		}

		#endregion
	}
}

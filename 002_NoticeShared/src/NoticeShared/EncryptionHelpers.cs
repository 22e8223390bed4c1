/*
 * Encrypts and decrypts pipe message text with AES-128 in CBC mode, producing and accepting
 * Base64. The key and the IV are both 16-byte slices of one key string's UTF-8 bytes; the message
 * helpers take them from offsets 7 and 1. A built-in default string is used when no key is passed.
 * Any failure is caught and becomes an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace NoticeShared
{
	public class EncryptionHelpers
	{
		public static string DecryptMsg(string msg, string oauth_string = null)
		{
			if (string.IsNullOrEmpty(oauth_string))
			{
				oauth_string = "PLACEHOLDER_PIPE_ENCRYPTION_KEY_";
			}
			msg = AESDecryptString(msg, oauth_string);
			return msg;
		}

		public static string EncryptMsg(string msg, string oauth_string = null)
		{
			if (string.IsNullOrEmpty(oauth_string))
			{
				oauth_string = "PLACEHOLDER_PIPE_ENCRYPTION_KEY_";
			}
			return AESEncryptCCString(msg, oauth_string);
		}

		/// <summary>
		/// 密钥前角标为：7，初始向量前角标为：1
		/// </summary>
		/// <param name="data">字符串</param>
		/// <param name="encryptKey">秘钥 长度：32</param>
		/// <returns></returns>
		public static string AESEncryptCCString(string data, string encryptKey)
		{
			return AESEncryptString(data, encryptKey, 7, 1, PaddingMode.Zeros);
		}

		public static string AESDecryptString(string data, string encryptKey)
		{
			return AESDecryptString(data, encryptKey, 7, 1);
		}

		/// <summary>
		/// 解密字符串
		/// </summary>
		/// <param name="data">Base64编码的加密串</param>
		/// <param name="encryptKey">秘钥</param>
		/// <param name="startKey">密钥开始位置，默认从0开始，长度16位</param>
		/// <param name="startIv">iv开始位置，默认从0开始，长度16位</param>
		/// <returns></returns>
		public static string AESDecryptString(string data, string encryptKey, int startKey = 0, int startIv = 0)
		{
			var decryptString = string.Empty;

			try
			{
				var rgb = new byte[16];
				var key = new byte[16];
				var originalKey = System.Text.Encoding.UTF8.GetBytes(encryptKey);
				// The key and IV are overlapping slices of the same bytes, so the string needs
				// startKey + 16 and startIv + 16 bytes (23 for offsets 7 and 1). A shorter string
				// makes Array.Copy throw, and an empty string is returned.
				Array.Copy(originalKey, startKey, key, 0, 16);
				Array.Copy(originalKey, startIv, rgb, 0, 16);

				var encoding = System.Text.Encoding.UTF8;
				var cryptedBytes = Convert.FromBase64String(data);

				var rijndaelManaged = new RijndaelManaged
				{
					Mode = CipherMode.CBC,
					Padding = PaddingMode.Zeros,
					KeySize = 128,
					BlockSize = 128,
					IV = rgb,
					Key = key
				};

				byte[] encryptedData = Convert.FromBase64String(data);
				ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
				byte[] originalBytes = decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
				// Zero padding leaves trailing '\0' bytes after the text, and TrimEnd removes
				// them.
				decryptString = System.Text.Encoding.UTF8.GetString(originalBytes).TrimEnd('\0');
			}
			catch (Exception) { }

			return decryptString;
		}

		/// <summary>
		/// 加密字符串
		/// </summary>
		/// <param name="data">源加密字符串</param>
		/// <param name="encryptKey">秘钥</param>
		/// <param name="startKey">密钥开始位置，默认从0开始，长度16位</param>
		/// <param name="startIv">iv开始位置，默认从0开始，长度16位</param>
		/// <param name="paddingMode">密文用那一种填充方式</param>
		/// <returns></returns>
		public static string AESEncryptString(string data, string encryptKey, int startKey = 0, int startIv = 0, PaddingMode paddingMode = PaddingMode.Zeros)
		{
			var encryptString = string.Empty;
			try
			{
				var rgb = new byte[16];
				var key = new byte[16];
				var originalKey = System.Text.Encoding.UTF8.GetBytes(encryptKey);
				Array.Copy(originalKey, startKey, key, 0, 16);
				Array.Copy(originalKey, startIv, rgb, 0, 16);
				var rijndaelManaged = new RijndaelManaged
				{
					Mode = CipherMode.CBC,
					Padding = paddingMode,
					KeySize = 128,
					BlockSize = 128,
					IV = rgb,
					Key = key
				};

				var encoding = System.Text.Encoding.UTF8;
				// Always adds 1 to 16 '\0' chars to reach a multiple of 16 bytes: 5 bytes gain 11,
				// while 16 bytes gain a full extra block of 16. Each '\0' is one UTF-8 byte, so
				// the char count equals the byte count.
				var placeHolder = new string('\0', 16 - encoding.GetBytes(data).Length % 16);
				var dataBytes = encoding.GetBytes(data + placeHolder);

				ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
				// With PaddingMode.Zeros the cipher adds nothing more, because the input is
				// already block-aligned.
				byte[] encryptedData = encryptor.TransformFinalBlock(dataBytes, 0, dataBytes.Length);
				encryptString = Convert.ToBase64String(encryptedData);
			}
			catch (Exception) { }
			return encryptString;
		}
	}
}

using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the game's protocol data: AES (CBC, PKCS7) over UTF-8, carried as Base64.
/// </summary>
public class AESHelper
{
	private const string Key = "lua-proto-aes-key-32-bytes-long!";
	private const string IV = "lua-proto-aes-iv";

	public static string EncryptLuaProto(string input)
	{
		byte[] data = Encoding.UTF8.GetBytes(input);
		using (Aes aes = CreateAes())
		{
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
		}
	}

	public static string DecryptLuaProto(string input)
	{
		byte[] data = Convert.FromBase64String(input);
		using (Aes aes = CreateAes())
		{
			return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
		}
	}

	private static Aes CreateAes()
	{
		Aes aes = Aes.Create();
		aes.Key = Encoding.UTF8.GetBytes(Key);
		aes.IV = Encoding.UTF8.GetBytes(IV);
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		return aes;
	}
}

/*
 * Encrypts the values UserData keeps in memory (coins, level, XP, elo) and the password sent when
 * registering. AES with a key derived from a fixed pass phrase and a fixed IV, so the same text
 * always gives the same cipher text and the server can compare passwords.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class StringCipher
{
	private const string passPhrase = "TankLabyrinthSave";
	private static readonly byte[] salt = Encoding.UTF8.GetBytes("labyrinth-salt-01");
	private static readonly byte[] key = Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, 1000, HashAlgorithmName.SHA256, 32);
	private static readonly byte[] iv = Rfc2898DeriveBytes.Pbkdf2(passPhrase + "-iv", salt, 1000, HashAlgorithmName.SHA256, 16);

	public static string Encrypt(string plainText)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(aes.EncryptCbc(plain, iv));
		}
	}

	public static string Decrypt(string cipherText)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] cipher = Convert.FromBase64String(cipherText);
			return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
		}
	}
}

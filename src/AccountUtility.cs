/*
 * Keeps a transfer code in player prefs as AES-encrypted Base64 text and sends it back to the
 * server when CheckKey finds it. SetKey encrypts the code and stores it. CheckKey reads the code
 * back and, if one is stored, decrypts it and starts Connect355UpdateResultAccounting. That
 * connection's completion callback hands the decrypted code and the caller's action to
 * apiCallback. apiCallback splits the code on '|' and, only when Check355Error passes, reports a
 * payment event, clears user account data, refreshes menu status and runs the action.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using PlayerPrefsWrapper;

/// <summary>
/// アカウント継承のユーティリティクラスです。
/// </summary>
public class AccountUtility
{
	private const string AesKey = "hogehogehogehkey";
	private const string AesIV = "hogehogehogehoiv";
	private const char DELIMITER = '|';

	/// <summary>
	/// 引き継ぎコードをセットします
	/// </summary>
	/// <param name="key">引き継ぎコード</param>
	public static void SetKey(string key)
	{
		string x = Encrypt(key);
		WrapPPrefs.SetString(EnumCryptography.CRYPT, x);
	}

	/// <summary>
	/// 引き継ぎコードがセットされているかチェックします。セットされている場合は引き継ぎ連携通信を行います。
	/// </summary>
	public static void CheckKey(System.Action act = null)
	{
		bool b;
		// GetString also sets b; the connection starts only when b is true and the stored text is
		// non-empty, otherwise act runs at once.
		string strCrypt = WrapPPrefs.GetString(EnumCryptography.CRYPT, out b);

		if (b == true && string.Empty.Equals(strCrypt) == false)
		{
			Connect355UpdateResultAccounting.StartConnection(Decrypt(strCrypt), () => {
				// On this path act runs only from inside apiCallback, so a 355 error leaves it
				// uncalled.
				apiCallback(Decrypt(strCrypt), act);
			}, false);
		}
		else
		{
			if(act != null)
			{
				act();
			}
		}
	}
	
	/// <summary>
	/// アカウント継承で帰ってきた値を処理する
	/// </summary>
	public static void apiCallback(string key, System.Action act)
	{
		string[] strings = key.Split (new char[] { DELIMITER });

		if (ConnectErrorCheckUtility.Check355Error())
		{
			// Fields after the second are ignored, and int.Parse throws if the second field is not
			// an integer.
			if (strings.Length >= 2)
			{
				DebugLog.Default ("Partytrack.sendPayment");
				AppConstant.SendKpiPaymentEvent (strings [0], int.Parse (strings [1]), 1, "JPY");
			}
	
			DebugLog.Default ("key=***");
			DataManager.DeleteUserAccountData ();
			MenuStatusSetting.SetStatusValue();

			if(act != null)
			{
				act();
			}
		}
	}
	
	private static string Encrypt(string text)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.KeySize = 128;
		// Zero padding fills the last 16-byte block with zero bytes, e.g. 20 bytes of text become
		// 32 bytes of ciphertext and 44 Base64 characters.
		aes.Padding = PaddingMode.Zeros;
		aes.Mode = CipherMode.ECB;
		aes.Key = Encoding.UTF8.GetBytes(AesKey);
		
		var encryptor = aes.CreateEncryptor();
		var ms = new MemoryStream();
		var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);

		var buf = Encoding.UTF8.GetBytes(text);
		cs.Write(buf, 0, buf.Length);
		cs.FlushFinalBlock();

		var decrypted = ms.ToArray();

		return System.Convert.ToBase64String(decrypted);
	}

	private static string Decrypt(string text)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.KeySize = 128;
		aes.Padding = PaddingMode.Zeros;
		aes.Mode = CipherMode.ECB;
		aes.Key = Encoding.UTF8.GetBytes(AesKey);

		var decryptor = aes.CreateDecryptor();
		var encrypted = System.Convert.FromBase64String(text);
			
		byte[] decBuffer = new byte[encrypted.Length];
		var ms = new MemoryStream(encrypted);
		var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
			
		// The buffer is sized to the ciphertext, so the zero padding and any unfilled tail come
		// back as '\0' characters, which TrimEnd removes.
		cs.Read(decBuffer, 0, decBuffer.Length);
		return Encoding.UTF8.GetString(decBuffer).TrimEnd('\0');
	}
}

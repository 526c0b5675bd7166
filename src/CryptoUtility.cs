/*
 * Encrypts and decrypts message bodies with Triple DES, using the key and IV carried in a
 * CryptoData. An MD5 hex digest kept in CryptoData.bodyHash checks the decrypted text. Encrypto
 * writes the digest of the plaintext into bodyHash as a side effect. Decrypro compares the digest
 * of its output with whatever bodyHash holds, so bodyHash must be set before decrypting. Base64
 * padding is stripped from Encrypto's output and restored by Base64ToByteArray on input.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

/// <summary>
/// 通信の暗号化クラス
/// </summary>
public class CryptoUtility
{
	public CryptoUtility ()
	{
	}
	
	/// <summary>
	/// 暗号化キーの長さ（バイト単位）
	/// </summary>
	public static readonly int IntCriptoKeyByteSize = 24;
	
	/// <summary>
	/// 暗号化する
	/// </summary>
	public static string Encrypto(string encodeData, CryptoData cryptoData)
	{
	    byte[] encodedByte = System.Text.Encoding.Default.GetBytes(encodeData);
	    //ハッシュ値計算
	    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		// Lowercase hex with the dashes removed, e.g. bytes 0xAB 0x01 become "ab01".
		cryptoData.bodyHash = System.BitConverter.ToString(md5.ComputeHash(encodedByte)).Replace("-", "").ToLower();
	    md5.Clear();

		using (TripleDESCryptoServiceProvider tds = new TripleDESCryptoServiceProvider ()) {
			using (MemoryStream ms = new MemoryStream ()) {
				using (ICryptoTransform encryptor = tds.CreateEncryptor (cryptoData.key, cryptoData.iv)) {
					using (CryptoStream cs = new CryptoStream (ms, encryptor, CryptoStreamMode.Write)) {
						tds.Mode = CipherMode.CBC;
						tds.Padding = PaddingMode.PKCS7;
						tds.KeySize = IntCriptoKeyByteSize * 8;
						tds.BlockSize = 64;
						
						cs.Write (encodedByte, 0, encodedByte.Length);
						cs.FlushFinalBlock ();
						
						var encrypted = Convert.ToBase64String (ms.ToArray());
						// The '=' padding is dropped here; Base64ToByteArray adds it back before
						// decoding.
						return encrypted.Replace ("=", "");
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// 複合化
	/// </summary>
	public static string Decrypro(string decodeData, CryptoData cryptoData)
	{
		byte[] encDataBytes = Base64ToByteArray(decodeData);
		using (TripleDESCryptoServiceProvider tds = new TripleDESCryptoServiceProvider ()) {
			using (MemoryStream ms = new MemoryStream ()) {
				using (ICryptoTransform encryptor = tds.CreateDecryptor (cryptoData.key, cryptoData.iv)) {
					using (CryptoStream cs = new CryptoStream (ms, encryptor, CryptoStreamMode.Write)) {
						tds.Mode = CipherMode.CBC;
						tds.Padding = PaddingMode.PKCS7;
						tds.KeySize = IntCriptoKeyByteSize * 8;
						tds.BlockSize = 64;
						cs.Write (encDataBytes, 0, encDataBytes.Length);
						cs.FlushFinalBlock ();

						var corectBuff = ms.ToArray ();


					//ハッシュ値計算
						MD5CryptoServiceProvider md5 =
							new MD5CryptoServiceProvider();
						// isError is true when the digest of the decrypted bytes differs from
						// bodyHash; the text is returned either way, so callers must check the
						// flag.
						cryptoData.isError = !cryptoData.bodyHash.Equals(System.BitConverter.ToString(md5.ComputeHash(corectBuff)).Replace("-", "").ToLower());
						md5.Clear ();

						return System.Text.Encoding.UTF8.GetString (corectBuff);
					}
				}
			}
		}
	}

	/// <summary>
	/// HEX文字列をバイト配列に変更
	/// </summary>
	public static byte[] HexStringToByteArray(string data)
	{
		if(data.Length % 2 == 1)
		{
			// An odd length gets a leading zero, e.g. "abc" becomes "0abc" and yields 0x0A, 0xBC.
			data = "0" + data;
		}
		List<byte> byteList = new List<byte>();
		for(int i = 0; i < data.Length - 1; i++, i++)
		{
		    byteList.Add(Convert.ToByte(data.Substring(i, 2), 16));
		}
		return byteList.ToArray();
	}

	/// <summary>
	/// Base64文字列をバイト配列に変更
	/// </summary>
	public static byte[] Base64ToByteArray(string data)
	{
		data = data.Replace("\r", "").Replace("\n", "");
		// A length of 6 leaves surPlus 2, so two '=' are appended to reach 8.
		int surPlus = data.Length % 4;
		var base64 = data;

		if(surPlus != 0)
		{
			for(int i = 0; i < 4 - surPlus; i++)
			{
				base64 += "=";
			}
		}
		return Convert.FromBase64String(base64);
	}
}

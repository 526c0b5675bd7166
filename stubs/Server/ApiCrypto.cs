// Stand-in for the game's server, written from the client's code: the server side of the API
// encryption that src/CryptoData.cs, src/CryptoUtility.cs and src/ConnectionBase.cs use.
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The "c" cookie carries IV48 (24 bytes as 48 hex digits), the MD5 of the plaintext (32 hex
/// digits) and a session tail. Bodies are Base64 (without '=') of 3DES-CBC/PKCS7. The 8-byte IV is
/// either bytes 8..15 of IV48 ("plain") or those bytes XOR bytes 17,19,21,23,1,3,5,7 ("mixed");
/// the key is the first 24 bytes of SHA-256 of the plain IV or of the UTF-8 uid.
/// </summary>
public static class ApiCrypto
{
	static readonly int[] MixIndex = { 17, 19, 21, 23, 1, 3, 5, 7 };

	public static byte[] Key(byte[] source) { return SHA256.HashData(source).AsSpan(0, 24).ToArray(); }
	public static byte[] Key(string uid) { return Key(Encoding.UTF8.GetBytes(uid ?? string.Empty)); }

	public static byte[] PlainIv(byte[] iv48) { return iv48.AsSpan(8, 8).ToArray(); }

	public static byte[] MixedIv(byte[] iv48)
	{
		byte[] iv = PlainIv(iv48);
		for (int i = 0; i < 8; i++) iv[i] ^= iv48[MixIndex[i]];
		return iv;
	}

	/// <summary>CryptoData.checkCStr: bytes 8..15 form a block whose first and last byte check the rest.</summary>
	public static bool IsCheckBlock(byte[] iv48)
	{
		int o = 8;
		int check = (iv48[o] << 8) | iv48[o + 7];
		return check == ((((iv48[o + 1] << 8) | iv48[o + 2]) ^ ((iv48[o + 3] << 8) | iv48[o + 4]) ^ ((iv48[o + 5] << 8) | iv48[o + 6])));
	}

	public static string Md5Hex(byte[] data) { return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant(); }
	public static string Hex(byte[] data) { return Convert.ToHexString(data).ToLowerInvariant(); }

	public static byte[] FromHex(string hex)
	{
		try { return Convert.FromHexString(hex); } catch (FormatException) { return null; }
	}

	public static string Encrypt(byte[] plain, byte[] key, byte[] iv)
	{
		using (var des = TripleDES.Create()) {
			des.Key = key;
			return Convert.ToBase64String(des.EncryptCbc(plain, iv, PaddingMode.PKCS7)).Replace("=", "");
		}
	}

	/// <summary>Null when the body does not decrypt with this key and IV to text with the given MD5.</summary>
	public static byte[] Decrypt(string body, byte[] key, byte[] iv, string md5)
	{
		try {
			string b64 = body.Replace("\r", "").Replace("\n", "").Trim();
			if (b64.Length % 4 != 0) b64 += new string('=', 4 - b64.Length % 4);
			using (var des = TripleDES.Create()) {
				des.Key = key;
				byte[] plain = des.DecryptCbc(Convert.FromBase64String(b64), iv, PaddingMode.PKCS7);
				return Md5Hex(plain) == md5 ? plain : null;
			}
		} catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentException) {
			return null;
		}
	}

	/// <summary>A fresh IV48 for a reply; the client keeps it and sends it back in its next Cookie.</summary>
	public static byte[] NewIv48() { return RandomNumberGenerator.GetBytes(24); }

	/// <summary>
	/// Key and IV the client derives to decrypt a reply (CryptoData.createDecodeKeyAndIV) for the
	/// request kind: 402 ForceCreate; 101, 201, 401 AnyOne; all others NotCreate. clientUid is the
	/// uid the client holds (the request's envelope uid), hasCookie whether it sent a tail.
	/// </summary>
	public static void ReplyKey(int type, byte[] iv48, string clientUid, bool hasCookie, out byte[] key, out byte[] iv)
	{
		bool anyOne = type == 101 || type == 201 || type == 401;
		if (type == 402 || (anyOne && (clientUid == null || !hasCookie))) {
			iv = PlainIv(iv48);
			key = Key(iv);
		} else if (anyOne) {
			iv = IsCheckBlock(iv48) ? PlainIv(iv48) : MixedIv(iv48);
			key = Key(clientUid);
		} else {
			iv = MixedIv(iv48);
			key = Key(clientUid);
		}
	}
}

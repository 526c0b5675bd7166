/*
 * Derives the 8-byte 3DES IV and the key for one encrypt or decrypt pass. EnumCreateIv decides
 * whether a fresh random IV is built or the IV string kept in PlayerPrefs through WrapPPrefs is
 * reused. In each branch iv is filled before key, because createTripleDesKey hashes the iv field
 * whenever it does not use a stored UNIQUE value. Fresh IVs carry a check word that checkCStr
 * verifies. CreateTripleDesIV24BStr wraps the IV between two random 8-byte blocks as hex, and
 * analizeCryptoIv reads it back from bytes 8 to 15.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using PlayerPrefsWrapper;

public class CryptoData {
	public enum EnumCreateIv {
		ForceCreate = 0,    // コードを保存　なければ作る
		AnyOne      = 1,    // コードを保存　あったらそれ使う　なければ作る
		NotCreate   = 2,    // コードを保存　あったらそれ使う (暗号化するため)
	}

	public byte[] key;
	public byte[] iv;
	public string bodyHash;
	/// <summary>
	/// Set true only in NotCreate when nothing is stored; key and iv are then null.
	/// </summary>
	public bool   isError = false;

	/// <summary>
	/// True when the stored IV, UNIQUE and COOKIE entries all exist; while false,
	/// CreateTripleDesIV24BStr builds a new string instead of returning the stored one.
	/// </summary>
	bool hasData = false;

  EnumCreateIv _customIvType;

	static readonly RNGCryptoServiceProvider secureRandom = new RNGCryptoServiceProvider();

	public CryptoData(EnumCreateIv ivType){
		_customIvType = ivType;
		createEncryptoKeyAndIv( ivType);
		bodyHash = null;
	}

	public CryptoData(string ivStr, string hashStr, EnumCreateIv ivType){
		_customIvType = ivType;
		bodyHash = hashStr;
		createDecodeKeyAndIV(ivStr, ivType);
	}

  public string GetIvConvStr() {

    string debugIvString = CreateTripleDesIV24BStr();
    return debugIvString;

  }

	//	暗号化時キーやIV作る
	bool createEncryptoKeyAndIv(EnumCreateIv ivType){

		switch (ivType) {
		case EnumCreateIv.ForceCreate:
		{
			iv  = createTripleDesIV();				// 3DES暗号化初期化用　動的に作る
			key = createTripleDesKey();				// 全部ランダム作成
			// hasData stays false so CreateTripleDesIV24BStr wraps this new IV rather than
			// returning the stored string.
			hasData = false;
		}
		break;
		case EnumCreateIv.AnyOne:
		{
			string cStr;
			hasData = checkHasData(out cStr);		// あったらそれ使いたい
			if (hasData) {
				// A valid check word makes analizeCryptoIv skip the XOR step and makes the key the
				// hash of the iv; otherwise the stored UNIQUE value is hashed.
				bool hasUid = checkCStr( cStr);
				iv  = analizeCryptoIv( cStr, hasUid);		// バイト列解析鍵作る
				key = createTripleDesKey( !hasUid);				// uid使う？
			} else {
				iv  = createTripleDesIV();				// 3DES暗号化初期化用　動的に作る
				key = createTripleDesKey();				// 全部ランダム作成
			}
		}
		break;
		case EnumCreateIv.NotCreate:
		{
			string cStr;
			hasData = checkHasData( out cStr);		// あったらそれ使いたい
			if (hasData) {
				iv  = analizeCryptoIv( cStr);			// バイト列解析鍵作る
				key = createTripleDesKey( true);		// uidが使える前提
			} else {
				iv  = null;
				key = null;
				isError = true;
			}
		}
		break;
		}
		return isError;
	}

	//	復号時キーやIV作る
	bool createDecodeKeyAndIV(string cStr, EnumCreateIv ivType){
		switch (ivType) {
		case EnumCreateIv.ForceCreate:
		{
			// The caller's string is read with ivOnly true, so bytes 8 to 15 are taken as they
			// are, and the key becomes the truncated SHA-256 of that IV.
			iv  = analizeCryptoIv( cStr, true);		// 渡されたら解析
			key = createTripleDesKey();				// 全部ランダム作成(復号時キー使ってない)
		}
		break;
		case EnumCreateIv.AnyOne:
		{
			string storedStr;
			hasData = checkHasData(out storedStr);		// あったらそれ使いたい
			if (hasData) {
				bool hasUid = checkCStr( storedStr);
				iv  = analizeCryptoIv( storedStr, hasUid);	// バイト列解析鍵作る
				key = createTripleDesKey( true);			// uid使える前提
			} else {
				iv  = analizeCryptoIv( cStr, true);		// 渡されたら解析
				key = createTripleDesKey();				// 全部ランダム作成(復号時キー使ってない)
			}
		}
		break;
		case EnumCreateIv.NotCreate:
		{
			// The passed string is overwritten by the stored one, so in this mode the
			// constructor's ivStr argument has no effect.
			hasData = checkHasData( out cStr);		// あったらそれ使いたい
			if (hasData) {
				iv  = analizeCryptoIv( cStr);			// バイト列解析鍵作る
				key = createTripleDesKey( true);		// uid使える前提
			} else {
				iv  = null;
				key = null;
				isError = true;
			}
		}
		break;
		}
		return isError;
	}

	bool checkHasIvData( out string cStr){
		bool hasCookie;
		cStr = PlayerPrefsWrapper.WrapPPrefs.GetString( EnumApiCookie.IV, out hasCookie);
		return hasCookie;
	}

	bool checkHasUidData(){
		bool hasUid;
		string uidStr = PlayerPrefsWrapper.WrapPPrefs.GetString( EnumApiCookie.UNIQUE, out hasUid);
		bool hasCookie;
		string cookieStr = PlayerPrefsWrapper.WrapPPrefs.GetString( EnumApiCookie.COOKIE, out hasCookie);
		return hasUid && hasCookie;
	}

	//	ユーザーデータがあるかどうか調べる(cStr @ IVから)
	bool checkHasData( out string cStr){
		// Because && short-circuits, the UNIQUE and COOKIE lookups run only when an IV string is
		// stored.
		return checkHasIvData( out cStr) && checkHasUidData();
	}

	//	チェックコードを含むc文字列が正しいかどうかチェック
	bool checkCStr(string cStr){
		byte[] cByte = ConvertToByteIV( cStr);
		// Example: values 0x1234, 0x00FF and 0x0F00 give the check 0x1DCB, stored as the bytes 1D
		// 12 34 00 FF 0F 00 CB. data1 = 0x1DCB and data2 = 0x1234 ^ 0x00FF ^ 0x0F00 = 0x1DCB, so
		// the check passes.
		int data1 = ( (cByte[0] & 0xff) << 8) | ( cByte[7] & 0xff);
		int data2 = ( ( (cByte[1] & 0xff) << 8) | ( cByte[2] & 0xff)) ^ ( ( (cByte[3] & 0xff) << 8) | ( cByte[4] & 0xff)) ^ ( ( (cByte[5] & 0xff) << 8) | ( cByte[6] & 0xff));
		return data1 == data2;
	}

	byte[] createTripleDesKey(bool useUid = false)
    {
        // This local shadows the field. It becomes true only when useUid is set and UNIQUE is
        // stored, and while false the iv field is hashed instead.
        bool hasData = false;

        string uid = string.Empty;

        if (useUid)
        {
            WrapPPrefs.GetString(EnumApiCookie.UNIQUE, out hasData);
            if (hasData)    // 本来は常にあり
            {
                uid = WrapPPrefs.GetPrefsDecode(EnumApiCookie.UNIQUE);
            }
        }

        SHA256Managed creator = new SHA256Managed();

        // SHA256 ハッシュ値作成
        byte[] hash = creator.ComputeHash(hasData ? Encoding.UTF8.GetBytes(uid) : iv);

        // 3DES 鍵作る
        byte[] dat = new byte[CryptoUtility.IntCriptoKeyByteSize];
        // Keeps the first IntCriptoKeyByteSize bytes of the 32-byte digest.
        Array.Copy(hash, dat, dat.Length);
        return dat;
    }

	static int secureRandomUInt16(){
		byte[] buf = new byte[2];
		secureRandom.GetBytes(buf);
		// Big-endian 16-bit value, from 0 to 65535.
		return (buf[0] << 8) | buf[1];
	}

  byte[] createTripleDesIV(){

		int rand1 = secureRandomUInt16();
		int rand2 = secureRandomUInt16();
		int rand3 = secureRandomUInt16();

		int chek = rand1 ^ rand2 ^ rand3;

		// Layout: the check's high byte, then the three values big-endian, then the check's low
		// byte, which is the layout checkCStr recombines.
		byte[] dat = new byte[]{
			Convert.ToByte((chek >> 8) & 0xff),
			Convert.ToByte((rand1 >> 8) & 0xff),
			Convert.ToByte(rand1 & 0xff),
			Convert.ToByte((rand2 >> 8) & 0xff),
			Convert.ToByte(rand2 & 0xff),
			Convert.ToByte((rand3 >> 8) & 0xff),
			Convert.ToByte(rand3 & 0xff),
			Convert.ToByte(chek & 0xff)
		};
		return dat;
	}

	public string CreateTripleDesIV24BStr () {
    bool hasCookie;
    string ret = WrapPPrefs.GetString(EnumApiCookie.IV, out hasCookie);
    // With stored data the stored string is returned unchanged. Otherwise the random prefix, the
    // current iv and a random suffix are hex-encoded into 48 lowercase characters, which are not
    // saved here.
    if (!hasData) {

      byte[] pre_iv = createTripleDesIV();	// 3DES暗号化初期化用　動的に作る
      byte[] suf_iv = createTripleDesIV();	// 暗号化値を頻繁に変更させる際に使用
      byte[] com_data = new byte[24];
      Array.Copy(pre_iv, com_data, pre_iv.Length);
      Array.Copy(iv, 0, com_data, pre_iv.Length, iv.Length);
      Array.Copy(suf_iv, 0, com_data, pre_iv.Length + iv.Length, suf_iv.Length);

      ret = BitConverter.ToString(com_data).Replace("-", string.Empty).ToLower();
    }


    return ret;
  }

  byte[] analizeCryptoIv(string cStr, bool ivOnly = false) {
    // The decoded data needs at least 16 bytes, or 24 when ivOnly is false.
    byte[] tmpData = CryptoUtility.HexStringToByteArray(cStr);
    byte[] iv = new byte[8];
    iv[0] = tmpData[8];
    iv[1] = tmpData[9];
    iv[2] = tmpData[10];
    iv[3] = tmpData[11];
    iv[4] = tmpData[12];
    iv[5] = tmpData[13];
    iv[6] = tmpData[14];
    iv[7] = tmpData[15];
    // Each IV byte is XORed with an odd-index byte: 17, 19, 21 and 23 from the suffix, then 1, 3,
    // 5 and 7 from the prefix.
    if (!ivOnly) {
      byte[] key = new byte[8];
      key[0] = tmpData[17];
      key[1] = tmpData[19];
      key[2] = tmpData[21];
      key[3] = tmpData[23];
      key[4] = tmpData[1];
      key[5] = tmpData[3];
      key[6] = tmpData[5];
      key[7] = tmpData[7];
      iv[0] = (byte)((iv[0] ^ key[0]) & 0xff);
      iv[1] = (byte)((iv[1] ^ key[1]) & 0xff);
      iv[2] = (byte)((iv[2] ^ key[2]) & 0xff);
      iv[3] = (byte)((iv[3] ^ key[3]) & 0xff);
      iv[4] = (byte)((iv[4] ^ key[4]) & 0xff);
      iv[5] = (byte)((iv[5] ^ key[5]) & 0xff);
      iv[6] = (byte)((iv[6] ^ key[6]) & 0xff);
      iv[7] = (byte)((iv[7] ^ key[7]) & 0xff);
    }
    return iv;
  }

		// 3DESリセット用iv文字列から3DESiv作成
		public byte[] ConvertToByteIV(string ivStr){
			if (string.IsNullOrEmpty (ivStr))
      {
				return null;
			}
			// Characters 16 to 31 hold the middle 8-byte block, and Substring throws for strings
			// shorter than 32 characters.
			string edStr = ivStr.Substring(16, 16);
			string s = string.Empty;
			List<byte> tmpList = new List<byte>();
			for (int i = 0; i < edStr.Length; i++) {
				s += edStr[i];
				// s gathers two characters and is parsed at each odd i, so "1d12" gives 0x1D,
				// 0x12.
				if (i % 2 == 0) {
					continue;
				}
				tmpList.Add(Convert.ToByte(Convert.ToInt32(s, 16)));
				s = string.Empty;
			}
			if (tmpList.Count != 8) {
				return null;
			}
			return tmpList.ToArray();
		}

		public string ConvertToStringIV(byte[] data){
			if (data == null) {
				return string.Empty;
			}
			string str = string.Empty;
			for (int i = 0; i < data.Length; i++) {
				// Each byte becomes two lowercase hex digits, so 8 bytes give 16 characters.
				str += data[i].ToString("x02");
			}
			return str;
		}
}

/*
 * Stores ints, floats, strings and bools in Unity PlayerPrefs under keys derived from an enum-like
 * value. Values read or written are mirrored in static per-type dictionaries, so repeat reads skip
 * PlayerPrefs.GetX. Each public getter and setter builds the key with getPrefixName, passes it
 * through ConvertHashName, and hands it to a WithCache helper; getters report through hasData
 * whether the key existed. Keys containing "Temp" are one-shot: reading one deletes both the
 * stored value and its cached copy. SetPrefsEncode and GetPrefsDecode add a UTF-8/Base64 round
 * trip on top of the string calls.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerPrefsWrapper
{
    public class WrapPPrefs
    {
        /// <summary>
        /// Returned for missing keys. These are also storable values, so hasData, not the returned
        /// number, is the dependable sign that a key was absent.
        /// </summary>
        private const int DEFAULT_VALUE_INT = System.Int32.MinValue;
        private const float DEFAULT_VALUE_FLOAT = System.Single.MinValue;
        private const string DEFAULT_VALUE_STRING = "";
        /// <summary>
        /// Substring marking a key as read-once. It is matched against the full prefixed name, so
        /// it can come from either the type name or the member name.
        /// </summary>
        private static string LOAD_DELETE_NAME = "Temp";

        /// <summary>
        /// One cache per value type, keyed by the final key name and shared by all calls. An entry
        /// is added on the first successful read or on any write, and is removed only through
        /// DeleteKey(string).
        /// </summary>
        private static Dictionary<string, int> cachedIntProps = new Dictionary<string, int>();
        private static Dictionary<string, float> cachedFloatProps = new Dictionary<string, float>();
        private static Dictionary<string, string> cachedStringProps = new Dictionary<string, string>();

        /// <summary>
        /// Builds "TypeName.member"; for example, T = EnumSetting and prefix "BGM" give
        /// "EnumSetting.BGM", and any '+' becomes '.'. T is the compile-time type argument, so the
        /// same enum value passed as object would produce "Object.BGM".
        /// </summary>
        private static string getPrefixName<T>(string prefix)
        {
            return (typeof(T).Name + "." + prefix).Replace('+', '.');
        }

        /**
         * @brief intデータ取得API.
         *
         *  指定キーにデータがあれば取得、なければDEFAULT_VALUE_INT
         *  取得した値を返す
         */
        public static int GetInt<T>(T prefix, out bool hasData)
        {
            // The "Temp" test runs on the readable name, before ConvertHashName.
            string keyName = getPrefixName<T>(prefix.ToString());
            bool isDeleteData = (keyName.IndexOf(LOAD_DELETE_NAME) >= 0);

            keyName = ConvertHashName(keyName);

            int returnData;
            // hasData comes from PlayerPrefs.HasKey, not from the cache. On a miss, returnData is
            // Int32.MinValue.
            hasData = GetIntWithCache(keyName, isDeleteData, out returnData);
            return returnData;
        }

        /**
         * @brief intデータ登録API.
         *
         *  指定キーに登録する
         */
        public static void SetInt<T>(T prefix, int newValue)
        {
            string keyName = getPrefixName<T>(prefix.ToString());
            keyName = ConvertHashName(keyName);
            // Writes PlayerPrefs first and then adds or overwrites the cache entry, so the next
            // GetInt returns newValue without reading PlayerPrefs.
            SetIntWithCache(keyName, newValue);
        }

        /**
         * @brief floatデータ取得API.
         *
         *  指定キーにデータがあれば取得、なければDEFAULT_VALUE_FLOAT
         *  取得した値を返す
         */
        public static float GetFloat<T>(T prefix, out bool hasData)
        {
            string keyName = getPrefixName<T>(prefix.ToString());
            bool isDeleteData = (keyName.IndexOf(LOAD_DELETE_NAME) >= 0);

            keyName = ConvertHashName(keyName);

            float returnData;
            // Same flow as GetInt; a missing key yields Single.MinValue with hasData false.
            hasData = GetFloatWithCache(keyName, isDeleteData, out returnData);
            return returnData;
        }

        /**
         * @brief floatデータ登録API.
         *
         *  指定キーに登録する
         */
        public static void SetFloat<T>(T prefix, float newValue)
        {
            string keyName = getPrefixName<T>(prefix.ToString());
            keyName = ConvertHashName(keyName);
            SetFloatWithCache(keyName, newValue);
        }

        /**
         * @brief stringデータ取得API.
         *
         *  指定キーにデータがあれば取得、なければstring.Empty
         *  取得した値を返す
         */
        public static string GetString<T>(T prefix, out bool hasData)
        {
            string keyName = getPrefixName<T>(prefix.ToString());
            bool isDeleteData = (keyName.IndexOf(LOAD_DELETE_NAME) >= 0);

            keyName = ConvertHashName(keyName);

            string returnData;
            // A missing key yields string.Empty with hasData false.
            hasData = GetStringWithCache(keyName, isDeleteData, out returnData);
            return returnData;
        }

        /**
         * @brief stringデータ登録API.
         *
         *  指定キーに登録する
         */
        public static void SetString<T>(T prefix, string newValue)
        {
            string keyName = getPrefixName<T>(prefix.ToString());
            keyName = ConvertHashName(keyName);
            SetStringWithCache(keyName, newValue);
        }

        /**
         * @brief boolデータ取得API.
         *
         *  指定キーにデータがあれば取得、なければfalse
         *  取得した値を返す
         */
        public static bool GetBool<T>(T prefix, out bool hasData)
        {
            string keyName = getPrefixName<T>(prefix.ToString());
            bool isDeleteData = (keyName.IndexOf(LOAD_DELETE_NAME) >= 0);

            keyName = ConvertHashName(keyName);

            int returnData;
            hasData = GetIntWithCache(keyName, isDeleteData, out returnData);
            // Any nonzero stored value reads as true; a missing key reads as false.
            return (hasData == false || returnData == 0) ? false : true;
        }

        /**
         * @brief boolデータ登録API.
         *
         *  指定キーに登録する
         */
        public static void SetBool<T>(T prefix, bool newValue)
        {
            string keyName = getPrefixName<T>(prefix.ToString());
            keyName = ConvertHashName(keyName);
            // Stored as 1 or 0 through the int path, so bool and int share keys and cache:
            // SetBool(x, true) followed by GetInt(x) returns 1.
            SetIntWithCache(keyName, ((newValue) ? 1 : 0));
        }

        /**
         * @brief キー削除
         */
        public static void DeleteKey<T>(T prefix)
        {
            string keyName = getPrefixName<T>(prefix.ToString());

            // With a string argument this resolves to the private non-generic overload, which C#
            // prefers over DeleteKey<string>. The key therefore leaves PlayerPrefs and all three
            // caches.
            DeleteKey(keyName);
        }

        /**
         * @brief intデータ取得API.
         *
         *  指定キーにデータがあれば取得、なければDEFAULT_VALUE_INT
         *  取得した値を返す
         */
        private static bool GetIntWithoutCache(string prefName, bool isDeleteData, out int value, int defaultValue = DEFAULT_VALUE_INT)
        {
            //キーがあるか？
            bool hasData = PlayerPrefs.HasKey(prefName);
            // Uncached read that goes to PlayerPrefs on every call. defaultValue reaches only
            // PlayerPrefs.GetInt, which runs after HasKey succeeded, so a missing key always gives
            // DEFAULT_VALUE_INT.
            if (hasData)
            {
                value = PlayerPrefs.GetInt(prefName, defaultValue);
                //データ受け渡し後なのでTempデータを抹消
                if(isDeleteData)
                    DeleteKey(prefName);
            }
            else
            {
                value = DEFAULT_VALUE_INT;
            }
            return hasData;
        }
        private static bool GetIntWithCache(string prefName, bool isDeleteData, out int value, int defaultValue = DEFAULT_VALUE_INT)
        {
            //キーがあるか？
            bool hasData = PlayerPrefs.HasKey(prefName);
            // HasKey is checked on every call, even for cached names, so a key deleted through
            // PlayerPrefs directly reads as missing. A present key, however, returns the cached
            // value rather than a newer one written to PlayerPrefs by other code.
            if (hasData)
            {
                //まだキャッシュしていなければキャッシュ
                if (cachedIntProps.ContainsKey(prefName) == false)
                {
                    // Filled only on the first read of an existing key. For a Temp key, the
                    // deletion that follows removes this entry again, so one-shot values never
                    // stay cached, and a second read returns hasData false.
                    cachedIntProps.Add(prefName, PlayerPrefs.GetInt(prefName, defaultValue));
                }

                // キャッシュから値を取得
                value = cachedIntProps[prefName];

                //データ受け渡し後なのでTempデータを抹消
                if (isDeleteData)
                    DeleteKey(prefName);
            }
            else
            {
                value = DEFAULT_VALUE_INT;
            }
            return hasData;

        }

        private static void SetIntWithoutCache(string prefName, int newValue)
        {
            PlayerPrefs.SetInt(prefName, newValue);
        }
        private static void SetIntWithCache(string prefName, int newValue)
        {
            // PlayerPrefs is updated first, then the cache, so both hold newValue afterwards.
            PlayerPrefs.SetInt(prefName, newValue);

            //まだキャッシュしていなければキャッシュ
            if (cachedIntProps.ContainsKey(prefName) == false)
            {
                cachedIntProps.Add(prefName, newValue);
            }
            else
            {
                cachedIntProps[prefName] = newValue;
            }
        }


        /**
         * @brief floatデータ取得API.
         *
         *  指定キーにデータがあれば取得、なければDEFAULT_VALUE_FLOAT
         *  取得した値を返す
         */
        private static bool GetFloatWithoutCache(string prefName, bool isDeleteData, out float value, float defaultValue = System.Single.MinValue)
        {
            //キーがあるか？
            bool hasData = PlayerPrefs.HasKey(prefName);
            if (hasData)
            {
                value = PlayerPrefs.GetFloat(prefName, defaultValue);
                //データ受け渡し後なのでTempデータを抹消
                if(isDeleteData)
                    DeleteKey(prefName);
            }
            else
            {
                value = DEFAULT_VALUE_FLOAT;
            }
            return hasData;
        }
        private static bool GetFloatWithCache(string prefName, bool isDeleteData, out float value, float defaultValue = System.Single.MinValue)
        {
            //キーがあるか？
            bool hasData = PlayerPrefs.HasKey(prefName);
            // Same cache flow as GetIntWithCache, with DEFAULT_VALUE_FLOAT on a miss.
            if (hasData)
            {
                //まだキャッシュしていなければキャッシュ
                if (cachedFloatProps.ContainsKey(prefName) == false)
                {
                    cachedFloatProps.Add(prefName, PlayerPrefs.GetFloat(prefName, defaultValue));
                }

                // キャッシュから値を取得
                value = cachedFloatProps[prefName];

                //データ受け渡し後なのでTempデータを抹消
                if (isDeleteData)
                    DeleteKey(prefName);
            }
            else
            {
                value = DEFAULT_VALUE_FLOAT;
            }
            return hasData;
        }

        private static void SetFloatWithoutCache(string prefName, float newValue)
        {
            PlayerPrefs.SetFloat(prefName, newValue);
        }
        private static void SetFloatWithCache(string prefName, float newValue)
        {
            PlayerPrefs.SetFloat(prefName, newValue);

            //まだキャッシュしていなければキャッシュ
            if (cachedFloatProps.ContainsKey(prefName) == false)
            {
                cachedFloatProps.Add(prefName, newValue);
            }
            else
            {
                cachedFloatProps[prefName] = newValue;
            }
        }

        /**
         * @brief stringデータ取得API.
         *
         *  指定キーにデータがあれば取得、なければstring.Empty
         *  取得した値を返す
         */
        private static bool GetStringWithoutCache(string prefName, bool isDeleteData, out string value, string defaultValue = "")
        {
            //キーがあるか？
            bool hasData = PlayerPrefs.HasKey(prefName);
            if (hasData)
            {
                value = PlayerPrefs.GetString(prefName, defaultValue);
                //データ受け渡し後なのでTempデータを抹消
                if(isDeleteData)
                    DeleteKey(prefName);
            }
            else
            {
                value = string.Empty;
            }
            return hasData;
        }
        private static bool GetStringWithCache(string prefName, bool isDeleteData, out string value, string defaultValue = "")
        {
            //キーがあるか？
            bool hasData = PlayerPrefs.HasKey(prefName);
            // Same cache flow as GetIntWithCache, with string.Empty on a miss, matching the
            // GetString contract.
            if (hasData)
            {
                //まだキャッシュしていなければキャッシュ
                if (cachedStringProps.ContainsKey(prefName) == false)
                {
                    cachedStringProps.Add(prefName, PlayerPrefs.GetString(prefName, defaultValue));
                }

                // キャッシュから値を取得
                value = cachedStringProps[prefName];

                //データ受け渡し後なのでTempデータを抹消
                if (isDeleteData)
                    DeleteKey(prefName);
            }
            else
            {
                value = string.Empty;
            }
            return hasData;
        }


        private static void SetStringWithoutCache(string prefName, string newValue)
        {
            PlayerPrefs.SetString(prefName, newValue);
        }
        private static void SetStringWithCache(string prefName, string newValue)
        {
            PlayerPrefs.SetString(prefName, newValue);

            //まだキャッシュしていなければキャッシュ
            if (cachedStringProps.ContainsKey(prefName) == false)
            {
                cachedStringProps.Add(prefName, newValue);
            }
            else
            {
                cachedStringProps[prefName] = newValue;
            }
        }

        private static void DeleteKey(string prefName)
        {
            // The name is cleared from all three caches because the same key may have been cached
            // under any of the value types.
            PlayerPrefs.DeleteKey(prefName);
            if (cachedStringProps.ContainsKey(prefName))
                cachedStringProps.Remove(prefName);
            if (cachedIntProps.ContainsKey(prefName))
                cachedIntProps.Remove(prefName);
            if (cachedFloatProps.ContainsKey(prefName))
                cachedFloatProps.Remove(prefName);
        }

        public static void SetPrefsEncode<T>(T enumValue, string data)
        {
            // Text becomes UTF-8 bytes and then Base64; for example, "ab" becomes bytes 0x61 0x62
            // and is stored as "YWI=". A null data makes GetBytes throw ArgumentNullException.
            byte[] baseString = System.Text.Encoding.UTF8.GetBytes(data);
            WrapPPrefs.SetString(enumValue, Convert.ToBase64String(baseString));
        }

        public static string GetPrefsDecode<T>(T enumValue)
        {
            bool hasData = false;
            string data = WrapPPrefs.GetString(enumValue, out hasData);
            // A missing key and a stored empty string both return null, not an empty string, so
            // callers must check for null.
            if (hasData == false || data == null || data.Equals(string.Empty) || data == string.Empty)
            {
                return null;
            }
            
            // Stored text that is not valid Base64 makes FromBase64String throw FormatException.
            byte[] baseString = Convert.FromBase64String(data);
            return System.Text.Encoding.UTF8.GetString(baseString);
        }

        private static string ConvertHashName(string argPrefName)
        {
            // Returns its argument unchanged, so stored keys are exactly the getPrefixName result.
            return argPrefName;
        }
    }
}

/*
 * Answers questions about downloadable resources by querying a local SQLite download list: its
 * version, which files belong to a genre, and whether each listed file is present locally with the
 * expected MD5. Every query goes through ExecDlListSQL, which returns null when the list file does
 * not exist; the version and hash checks treat that like an empty result. CheckFileExistAndHash
 * classifies a file as LOCAL, DOWNLOAD or NOMASTER and marks matching files as downloaded in the
 * list. Atlas bundle names and paths are built from the atlas code.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Data;

public class FileDownloadUtility
{
    public enum FILE_STATUS
    {
        LOCAL,
        DOWNLOAD,
        NOMASTER
    };

    //ファイルリストが設置されているパス
    public static readonly string PATH_DOWNLOAD_LIST = ResourceManager.GetLocalPath(ContentData.FILENAME_DLLISTDB) + ContentData.FILENAME_EXTENSION;

    /// <summary>
    //なるべくSQLはstatic classにaccessしない
    /// ファイルリストバージョンが、ローカルのデータベースのバージョンと同じかチェックする
    /// <returns>同じならばTrueを返却する</returns>
    /// </summary>
    public static bool BlnCheckVersion()
    {
        //ファイルの存在確認は保険です。
        if (File.Exists(PATH_DOWNLOAD_LIST) == false)
        {
            return false;
        }

        // The list holds a version per platform, and only the current platform's row is read.
        string sql = string.Format(ContentData.SqlStrings.StrSelectDLListVersion, AppConstant.PLATFORM_NAME);

        DataTable res = ExecDlListSQL(sql);
        if (res == null || res.Rows.Count == 0)
        {
            return false;
        }

        // Equal only when the resource index in the list matches the one held in the user data;
        // the comparison is ordinal and case-sensitive.
        string version = (string)res.Rows[0]["resource_index"];
        //サーバからの情報とローカルにあるバージョンが同じであること。
        return version.Equals(DataManager.GetUserExistData().Index);
    }
    /// <summary>
    /// ファイルリストバージョンを取得
    /// </summary>
    /// <returns></returns>
    public static string GetVersion()
    {
        string sql = string.Format(ContentData.SqlStrings.StrSelectDLListVersion, AppConstant.PLATFORM_NAME);
        DataTable res = ExecDlListSQL(sql);
        if (res == null || res.Rows.Count == 0)
        {
            // Empty string when the list is missing or has no row for the platform.
            return string.Empty;
        }
        string version = (string)res.Rows[0]["resource_index"];
        return version;
    }
    /// <summary>
    /// DLリスト DBに対するコマンドを発行するためのIFメソッドです。
    /// </summary>
    /// <param name="sql">発行するクエリ</param>
    /// <returns>データセット</returns>
    public static DataTable ExecDlListSQL(string sql)
    {
        //ファイルの存在確認は保険です。
        if (File.Exists(PATH_DOWNLOAD_LIST) == false)
        {
            return null;
        }

        //ここだけstatic classにaccessしないと死ぬ
        SqlStaticWrapper.SQLiteDatabaseName = PATH_DOWNLOAD_LIST;

        // The wrapper's database name is static and shared, so it is pointed at the download list
        // before every query made here.
        return SqlStaticWrapper.execSql(sql, true);
    }

    /// <summary>
    /// SQL文字列リテラル用に値をエスケープする
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // Doubling single quotes keeps a value inside its SQL literal, so it's becomes it''s; null
        // and empty strings are returned as they are.
        return value.Replace("'", "''");
    }

    /// <summary>
    /// ファイル状態確認
    /// </summary>
    /// <returns>The file exist.</returns>
    /// <param name="file">File name.</param>
    public static FILE_STATUS CheckFileExistAndHash(string file)
    {
        //ここからDLリストに従って実行。
        string sql = string.Format(ContentData.SqlStrings.StrSelectFileHash, EscapeSqlValue(file));
        DataTable res = ExecDlListSQL(sql);
        if (res == null || res.Rows.Count < 1)
        {
            return FILE_STATUS.NOMASTER; //DLリストになければfalseを返却。
        }

        string localFile = ResourceManager.GetLocalPath(file + ContentData.FILENAME_EXTENSION);
        string hash = (string)res.Rows[0]["file_hash"];
        // The download flag is read before the local file check but is used only when the hash
        // matches.
        int flag = (int)res.Rows[0]["flag_download"];
        if (File.Exists(localFile) == false)
        {
            return FILE_STATUS.DOWNLOAD;
        }

        // The whole file is hashed with MD5, and the stream is closed before the comparison.
        FileStream f = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.Read);
        var md5 = new MD5CryptoServiceProvider();
        byte[] data = md5.ComputeHash(f);
        md5.Clear();
        f.Close();

        StringBuilder sb = new StringBuilder();
        foreach (byte val in data)
        {
            // Each byte becomes two lowercase hex digits, so 0x0A becomes 0a, and the stored hash
            // must be in the same lowercase form to match.
            sb.Append(val.ToString("x2"));
        }

        if (sb.ToString().Equals(hash))
        {
            // A matching file whose flag is still below 1 gets the flag set in the list.
            if (flag < 1)
            {
                //フラグがたっていなかったら更新します。
                UpdateDownloadFlag(file);
            }

            return FILE_STATUS.LOCAL;
        }

        // A hash mismatch means the local copy differs from the listed one and is downloaded
        // again.
        return FILE_STATUS.DOWNLOAD;
    }

    /// <summary>
    /// 指定したファイルがローカルにある場合、ダウンロード完了フラグを表示する。
    /// </summary>
    /// <param name="file">File name.</param>
    public static void UpdateDownloadFlag(string file)
    {
        string sql = string.Format(ContentData.SqlStrings.StrUpdateDownloadFlag, EscapeSqlValue(file));
        ExecDlListSQL(sql);
    }

    /// <summary>
    /// ダウンロードリストからGENREごとに返却。
    /// </summary>
    /// <param name="genre">Genre.</param>
    public static DataTable GetDownloadFileList(ContentData.EnumDownloadGenre genre)
    {
        // The genre's integer value is inserted into the query.
        string sql = string.Format(ContentData.SqlStrings.StrSelectDownloadList, (int)genre);
        return ExecDlListSQL(sql);
    }

    /// <summary>
    /// アトラス用バンドルファイル名を取得
    /// </summary>
    /// <returns>The atlas path.</returns>
    /// <param name="atlas">Atlas.</param>
    public static string GetAtlasPath(ContentData.EnumBundleAtlasCode atlas)
    {
        // The path is the atlas server code, the fixed /00/ segment and the bundle name.
        var baseStr = ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Atlas) + "/00/";
        return (baseStr + GetAtlasName(atlas));
    }

    /// <summary>
    /// アトラス用バンドルファイル名を取得
    /// </summary>
    /// <returns>The atlas name.</returns>
    /// <param name="atlas">Atlas.</param>
    public static string GetAtlasName(ContentData.EnumBundleAtlasCode atlas)
    {
        // The number is zero-padded to at least three digits, so code 7 gives at_007 while 1234
        // gives at_1234.
        return "at_" + ((int)atlas).ToString("000");
    }
}

// The download list (dd_001): version check against the server's index, file hash checks and downloaded flags.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Status = FileDownloadUtility.FILE_STATUS;

/// <summary>
/// Each test starts on a new empty folder. Nothing is built until SmileBuilder.BuildAll writes into
/// Application.persistentDataPath, and tests that skip it see no list at all.
/// </summary>
public class DownloadListTests
{
	/// <summary>
	/// The list names files by this path without an extension; on disk the file has ".smile" added.
	/// </summary>
	const string Master = "50/00/md_001";

	static void ServerIndex(string index)
	{
		// This sets the index that BlnCheckVersion compares against directly in UserExistData,
		// with no request sent.
		DataManager.GetUserExistData().SetFields(new Dictionary<string, object> { { "index", index } });
	}

	static string[] Paths(ContentData.EnumDownloadGenre genre)
	{
		// This gives the file_path column of the rows the list returns, in row order.
		return FileDownloadUtility.GetDownloadFileList(genre).Rows.ConvertAll(r => (string)r["file_path"]).ToArray();
	}

	[Fact]
	public void AMatchingListFindsTheBuiltMasterLocalAndFlagsIt()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			ServerIndex("1");
			Assert.True(FileDownloadUtility.BlnCheckVersion());
			Assert.Equal(new[] { Master }, Paths(ContentData.EnumDownloadGenre.StatusBeforeTips));
			// A matching local hash flags the file as downloaded, so the same genre's list is
			// empty right after.
			Assert.Equal(Status.LOCAL, FileDownloadUtility.CheckFileExistAndHash(Master));
			Assert.Empty(Paths(ContentData.EnumDownloadGenre.StatusBeforeTips));
		});
	}

	[Fact]
	public void VersionCheckComparesTheNewestRowOfThePlatformWithTheIndex()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			ServerIndex("1");
			// Before BuildAll no list exists, so even index 1 fails the check.
			Assert.False(FileDownloadUtility.BlnCheckVersion());
			SmileBuilder.BuildAll(Application.persistentDataPath);
			ServerIndex("2");
			Assert.False(FileDownloadUtility.BlnCheckVersion());
			FileDownloadUtility.ExecDlListSQL("INSERT INTO master_version VALUES ('android', 2, '1.1.0', '2'), ('ios', 3, '1.2.0', '3')");
			// After the insert, index 2 matches the android row and the check passes.
			Assert.True(FileDownloadUtility.BlnCheckVersion());
			ServerIndex("3");
			// Index 3 matches only the ios row, and the check fails, so the ios row is not the one
			// compared here.
			Assert.False(FileDownloadUtility.BlnCheckVersion());
			// Once the android rows are gone, the check fails again with index 3.
			FileDownloadUtility.ExecDlListSQL("DELETE FROM master_version WHERE os = 'android'");
			Assert.False(FileDownloadUtility.BlnCheckVersion());
		});
	}

	[Fact]
	public void AChangedOrMissingFileIsDownloadedAndAnUnlistedNameHasNoMaster()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			Assert.Equal(Status.NOMASTER, FileDownloadUtility.CheckFileExistAndHash(Master));
			SmileBuilder.BuildAll(Application.persistentDataPath);
			string file = Path.Combine(Application.persistentDataPath, Master + ".smile");
			// Appending one byte changes the file's hash, so the file counts as DOWNLOAD and is
			// listed again until a check finds it matching.
			File.AppendAllText(file, "x");
			Assert.Equal(Status.DOWNLOAD, FileDownloadUtility.CheckFileExistAndHash(Master));
			Assert.Equal(new[] { Master }, Paths(ContentData.EnumDownloadGenre.StatusBeforeTips));
			File.Delete(file);
			Assert.Equal(Status.DOWNLOAD, FileDownloadUtility.CheckFileExistAndHash(Master));
			// The opening movie's name has no row in this list.
			Assert.Equal(Status.NOMASTER, FileDownloadUtility.CheckFileExistAndHash(ContentData.FILENAME_OPENINGMOVIE));
			// A quote in the name is escaped, not run as SQL.
			Assert.Equal(Status.NOMASTER, FileDownloadUtility.CheckFileExistAndHash("50/00/md_001' OR '1'='1"));
			// This name matches no row, and the master is still listed afterwards, so no row was
			// flagged.
			FileDownloadUtility.UpdateDownloadFlag("x' OR '1'='1");
			Assert.Equal(new[] { Master }, Paths(ContentData.EnumDownloadGenre.StatusBeforeTips));
		});
	}

	[Fact]
	public void TheListHoldsUnflaggedFilesOfTheGenreInFileIdOrder()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			// The rows are inserted with file ids 4, 2 and 3. The list is expected to give t_001
			// before t_002 and to leave out t_003.
			FileDownloadUtility.ExecDlListSQL("INSERT INTO master_download_list VALUES (4, '03/00/t_002', '', 0, 0), (2, '03/00/t_001', '', 0, 0), (3, '03/00/t_003', '', 1, 0)");
			Assert.Equal(new[] { "03/00/t_001", "03/00/t_002" }, Paths(ContentData.EnumDownloadGenre.StatusDefault));
			FileDownloadUtility.UpdateDownloadFlag("03/00/t_001");
			// Flagging t_001 removes only that row from the default genre.
			Assert.Equal(new[] { "03/00/t_002" }, Paths(ContentData.EnumDownloadGenre.StatusDefault));
			// The master's genre is unaffected by the default genre's rows and flags.
			Assert.Equal(new[] { Master }, Paths(ContentData.EnumDownloadGenre.StatusBeforeTips));
		});
	}

	[Fact]
	public void ListAndMasterReadsTakeTurnsOnTheSharedConnection()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			// List and master reads alternate, and each one must still give its result on the
			// shared connection.
			Assert.Equal(Status.LOCAL, FileDownloadUtility.CheckFileExistAndHash(Master));
			Assert.Equal("Ann", new MasterCharacterData(1).FirstName);
			Assert.Empty(Paths(ContentData.EnumDownloadGenre.StatusBeforeTips));
			Assert.Equal(600, new MasterRankData(3).NeedExpValue);
		});
	}
}

/*
 * Holds one row of master_voice: voice id, character, data name, group and required bond level.
 * Each constructor formats a query from the ContentData.SqlStrings templates and runs it through
 * the base class's ExecSql. Queries can select by character and data, by voice group, by several
 * groups, or by a randomly chosen character. GetDataName turns the loaded row into a sound path.
 * GetVoiceList runs a list query and then loads each row again on its own, keeping only rows whose
 * id_voice is positive.
 */
using System.Collections.Generic;
using System.Data;

using UnityEngine;

/// <summary>
/// 話しかけ音声設定データ
/// </summary>
public class MasterVoiceData : BaseMasterData
{
//	SELECT
//		id_voice,
//		cid,
//		voice_data,
//		voice_group,
//		need_passion_charactor
//	FROM
//		master_voice;

	// カラム
	[SerializeField]
	private int id_voice;						// 話しかけ音声ID
	[SerializeField]
	private short cid;							// キャラID
	[SerializeField]
	private string voice_data;					// 音声データ
	[SerializeField]
	private short voice_group;					// ボイスグループ
	[SerializeField]
	private int need_passion_charactor;			// 反応に必要な絆レベルキャラ
//	~カラム

	public MasterVoiceData() : base()
	{
	}

	public MasterVoiceData(int cid, string voice_data, bool NoSQL = false) : base()
	{
		// Offline path: no query runs. id_voice is set to 1 so the positive-id check in
		// getVoiceListMain accepts it, and voice_group and need_passion_charactor stay 0.
		if (NoSQL) {
			// Offline
			this.id_voice = 1;
			this.voice_data = voice_data;
			this.cid = (short)cid;
			return;
		}
		string strSql = string.Format(ContentData.SqlStrings.StrSelectMasterVoice, cid, voice_data);
		this.ExecSql(strSql);
	}
	
	public MasterVoiceData(short voice_group) : base()
	{
		this.execSqlFromVoiceGroup(voice_group);
	}

	public MasterVoiceData(short voice_group, UserSupportData support) : base()
	{
		// Random.Next(100) gives 0–99, and dividing by 5 and adding 1 maps that to 1–20 with each
		// value equally likely. A draw of 37 gives 7 + 1 = 8. Values up to MAIN_CHARACTOR_NUM pick
		// that main character directly. The next one value, or two when the supporter is a friend,
		// pick the supporter's SelectCid. Any higher value leaves cid at 0.
		int iProb = new System.Random().Next(100);
		iProb = iProb / 5 + 1;
		int iSupportProb = 1;
		if (support.IsFriend())
		{
			iSupportProb = 2;
		}
		int cid = 0;
		if (iProb <= ContentData.MAIN_CHARACTOR_NUM)
		{
			// メインキャラ
			cid = iProb;
		}
		else if (iProb <= ContentData.MAIN_CHARACTOR_NUM + iSupportProb)
		{
			// サポートキャラ
			cid = support.SelectCid;
		}
		// When no character was picked, no query runs and the object keeps its default field
		// values.
		if (cid > 0)
		{
			this.execSqlFromVoiceGroup(voice_group, cid);
		}
	}

	public MasterVoiceData(ContentData.EnumVoiceGroup voice_group, int cid = 0) : base()
	{
		this.execSqlFromVoiceGroup((short)voice_group, cid);
	}

	public MasterVoiceData(ContentData.EnumVoiceGroup[] voice_groups, int cid = 0) : base()
	{
		// An empty array returns without querying. Otherwise the first group becomes the main
		// condition, and each later group is appended as an extra WHERE fragment.
		if (voice_groups.Length == 0) return;
		string strWhereGroup = string.Empty;
		for (int i = 1; i < voice_groups.Length; i++)
		{
			strWhereGroup += string.Format(ContentData.SqlStrings.StrSelectMasterVoiceFromGroupWhereGroup, (short)voice_groups[i]);
		}
		execSqlFromVoiceGroup((short)voice_groups[0], cid, strWhereGroup);
	}

	public int IdVoice
	{
		get { return id_voice; }
		private set { id_voice = value; }
	}

	public short Cid
	{
		get { return cid; }
		private set { cid = value; }
	}

	public string VoiceData
	{
		get { return voice_data; }
		private set { voice_data = value; }
	}

	public short VoiceGroup
	{
		get { return voice_group; }
		private set { voice_group = value; }
	}

	public int NeedPassionCharactor
	{
		get { return need_passion_charactor; }
		private set { need_passion_charactor = value; }
	}

	/// <summary>
	/// A cid of 0 or less adds no character filter. whereGroup carries the extra group fragments
	/// built by the array constructor.
	/// </summary>
	private void execSqlFromVoiceGroup(short voice_group, int cid = 0, string whereGroup = "")
	{
		string strWhereCid = string.Empty;
		if (cid > 0)
		{
			strWhereCid = string.Format(ContentData.SqlStrings.StrSelectMasterVoiceFromGroupWhereCid, cid);
		}
		string strSql = string.Format(ContentData.SqlStrings.StrSelectMasterVoiceFromGroup, voice_group, whereGroup, strWhereCid);
		this.ExecSql(strSql);
	}

	~MasterVoiceData()
	{
	}

	public string GetDataName
	{
		get
		{
            // A positive cid chooses a two-digit folder per character, so cid 3 gives
            // "<sound>/03/ac_" + VoiceData. Without a cid, specific voice groups route to fixed
            // subfolders, some with an "s_" prefix instead of "ac_". Any other group falls back to
            // "/00/00/ac_".
            if(cid > 0)
            {
                return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Sound) + "/" + cid.ToString("00") + "/ac_" + VoiceData;
            }
			else if(voice_group == 2101 || voice_group == 2401)
			{
                return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Sound) + "/00/00/ac_" + VoiceData;
            }
			else if(voice_group == 2201)
			{
                return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Sound) + "/00/01/s_" + VoiceData;
            }
			else if(voice_group == 2202)
			{
                return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Sound) + "/00/02/s_" + VoiceData;
            }
            else if (voice_group == 5001)
            {
                return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Sound) + "/00/03/ac_" + VoiceData;
            }
            else
            {
                return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Sound) + "/00/00/ac_" + VoiceData;
            }
		}
	}

    public static List<MasterVoiceData> GetVoiceList(ContentData.EnumVoiceGroup[] voice_groups)
    {
        // A throwaway instance is created only to reach the base class's GetDataTable.
        return new MasterVoiceData().getVoiceListMain(voice_groups);
    }

    private List<MasterVoiceData> getVoiceListMain(ContentData.EnumVoiceGroup[] voice_groups)
    {
        List<MasterVoiceData> dataList = new List<MasterVoiceData>();
        if (voice_groups.Length == 0) return dataList;

        string strWhereGroup = string.Empty;
        for (int i = 1; i < voice_groups.Length; i++)
        {
            strWhereGroup += string.Format(ContentData.SqlStrings.StrSelectMasterVoiceFromGroupWhereGroup, (short)voice_groups[i]);
        }
        string strSql = string.Format(ContentData.SqlStrings.StrSelectMasterVoiceListFromGroup, (short)voice_groups[0], strWhereGroup);

        DataTable dt = this.GetDataTable(strSql);
        foreach (DataRow dr in dt.Rows)
        {
            // Each row is loaded again through the character-and-data constructor. The (int) and
            // (string) casts need the column values boxed as those exact types, otherwise they
            // throw InvalidCastException.
            var item = new MasterVoiceData((int)dr["cid"], (string)dr["voice_data"], false);
            if(item.id_voice > 0)
            {
                dataList.Add(item);
            }
        }

        return dataList ;
    }
}

// Stand-in for the game's server, written from the client's code: one player's state, kept in
// memory. Record keys are the private field names of the client's src/User*Data.cs classes.
using System;
using System.Collections.Generic;
using System.Linq;

public class Player
{
	/// <summary>Seconds for one stamina point ("スタミナは2分で1回復", ConnectErrorCheckUtility.Check352Error).</summary>
	public const int StaminaSeconds = 120;

	public string Uid;
	/// <summary>Type 101 (UserStatusData).</summary>
	public Rec Status = new Rec();
	/// <summary>Type 102: max_stamina and the time stamina is full again (retrieval_stamina_date).</summary>
	public int MaxStamina = 20;
	public long StaminaFull;
	/// <summary>Type 103: type_flag (ContentData.EnumUserFlag) to value_flag.</summary>
	public SortedDictionary<int, int> Flags = new SortedDictionary<int, int>();
	/// <summary>Type 104: chapter, selection, flag_status (1 new, 2 open, 3 cleared), clear_count, clear_date.</summary>
	public List<Rec> Stories = new List<Rec>();
	/// <summary>Type 105 by cid 1..6: cid, passion_charactor, rank.</summary>
	public SortedDictionary<int, Rec> Characters = new SortedDictionary<int, Rec>();
	/// <summary>Type 106 by unit*10+cid: id_unit_costume, cid, type_item, type_item_value, unit_name, id_parts_0..3.</summary>
	public SortedDictionary<int, Rec> Units = new SortedDictionary<int, Rec>();
	/// <summary>Type 107: the single goods unit (id_unit_goods 1).</summary>
	public Rec GoodsUnit = new Rec();
	/// <summary>Type 108: owned items by item_get_number.</summary>
	public List<Rec> Items = new List<Rec>();
	/// <summary>Type 109: "cid,pid,id_item" of every item ever owned.</summary>
	public HashSet<string> Got = new HashSet<string>();
	/// <summary>Type 110 by uid_friend: state_friend (ContentData.EnumFriendStatusFlag) and create_date.</summary>
	public Dictionary<string, Rec> Friends = new Dictionary<string, Rec>();
	/// <summary>Type 112 (UserInfoData) and 113 (UserMailData).</summary>
	public List<Rec> Infos = new List<Rec>(), Mails = new List<Rec>();
	/// <summary>Type 114 by mid and challenge_level.</summary>
	public List<Rec> Music = new List<Rec>();
	/// <summary>Type 119: per-player flag_status and read_date by no_event.</summary>
	public Dictionary<long, Rec> EventStates = new Dictionary<long, Rec>();

	/// <summary>Login bonus: last day (yyyyMMdd) given and when each day 1..7 of the cycle was taken.</summary>
	public int BonusDay;
	public long[] BonusTaken = new long[8];
	/// <summary>Weekly mission: week start, points this week, class of a finished week not yet rewarded.</summary>
	public long WeekStart;
	public int WeekPoint, WeekReward;
	/// <summary>Ranking entry: ranking number, member chosen (select_cid_ranking) and score gathered.</summary>
	public int RankingNo, RankingCid;
	public long RankingScore;

	public string RestoreCode, InvitingCode;
	public long RestoreCodeDate;
	public bool InviteUsed;
	public HashSet<string> Serials = new HashSet<string>();
	/// <summary>Purchase tickets from 321 not yet used by 355, and order ids already credited.</summary>
	public HashSet<string> Tickets = new HashSet<string>(), Orders = new HashSet<string>();
	/// <summary>Gacha entries paid by 315 and not yet drawn by 311, by type_gatya.</summary>
	public Dictionary<int, int> GachaPaid = new Dictionary<int, int>();
	/// <summary>The live started by 352 (mid, level, stamina paid) for a refund by 381.</summary>
	public int LiveMid, LiveLevel, LiveStamina;
	public int NextItem = 1, NextInfo = 1, NextMail = 1;

	public int Crystals { get { return Status.I("possession_crystal") + Status.I("possession_crystal_charge"); } }

	/// <summary>Stamina now, as UserParameterData.UpdateStamina computes it from the full-time.</summary>
	public int Stamina(long now)
	{
		long left = StaminaFull - now;
		if (left <= 0) return MaxStamina;
		long ms = StaminaSeconds * 1000L;
		return (int)Math.Max(0, MaxStamina - (left + ms - 1) / ms);
	}

	public void AddStamina(int n, long now)
	{
		StaminaFull = Math.Max(now, StaminaFull) - n * StaminaSeconds * 1000L;
		if (StaminaFull < now) StaminaFull = now;
	}

	public Rec Item(int number) { return Items.FirstOrDefault(i => i.I("item_get_number") == number); }

	/// <summary>Costumes are checked on every unit, goods on the goods unit.</summary>
	public bool IsEquipped(Rec item)
	{
		int n = item.I("item_get_number");
		IEnumerable<Rec> units = item.I("pid") < 11 ? Units.Values : new[] { GoodsUnit };
		return units.Any(u => Enumerable.Range(0, 4).Any(k => u.I("id_parts_" + k) == n));
	}

	/// <summary>Spends crystals, the free ones (possession_crystal) first.</summary>
	public bool SpendCrystals(int n)
	{
		if (n < 0 || Crystals < n) return false;
		int free = Math.Min(n, Status.I("possession_crystal"));
		Status["possession_crystal"] = Status.I("possession_crystal") - free;
		Status["possession_crystal_charge"] = Status.I("possession_crystal_charge") - (n - free);
		return true;
	}

	public int FriendCount { get { return Friends.Values.Count(f => f.I("state_friend") >= 20 && f.I("state_friend") <= 22); } }

	// ---- entries as the client reads them ----

	public Rec Entry(int type, Rec r) { return r.As(type).Set("uid", Uid); }

	public Rec ParameterEntry(long now)
	{
		return new Rec { ["type"] = 102, ["uid"] = Uid, ["max_stamina"] = MaxStamina, ["retrieval_stamina_date"] = Math.Max(StaminaFull, now),
			["respawn_stamina_date"] = StaminaSeconds, ["now_stamina"] = (long)Stamina(now) };
	}

	public IEnumerable<Rec> FlagEntries() { return Flags.Select(kv => FlagEntry(kv.Key)); }
	public Rec FlagEntry(int flag) { return new Rec { ["type"] = 103, ["uid"] = Uid, ["type_flag"] = flag, ["value_flag"] = Flags[flag] }; }

	public Rec ItemStatusEntry(Rec item)
	{
		return new Rec { ["type"] = 109, ["uid"] = Uid, ["cid"] = item.I("cid"), ["pid"] = item.I("pid"), ["id_item"] = item.I("id_item"), ["flag_get"] = 1 };
	}

	public Rec FriendEntry(string uidFriend, Player other)
	{
		var f = Friends[uidFriend];
		return new Rec { ["type"] = 110, ["uid"] = Uid, ["uid_friend"] = uidFriend, ["state_friend"] = f.I("state_friend"), ["create_date"] = f.L("create_date"),
			["uname"] = other != null ? other.Status.S("uname") : f.S("uname"), ["select_cid"] = other != null ? other.Status.I("select_cid") : f.I("select_cid"),
			["rank"] = other != null ? other.Status.I("rank") : f.I("rank") };
	}
}

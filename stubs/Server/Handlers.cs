// Stand-in for the game's server, written from the client's code: what each request code
// (src/ConnectNNN*.cs) does to the player and which data sets (types 101..127, 401..411, 500)
// the reply carries for the caller to read from DataManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class GameServer
{
	const long Day = 86400000L;
	/// <summary>Login bonus days 1..7: cid, pid, id_item, num (cid 0 pid 0: id 0 stamina, 1 smile, 2 crystal).</summary>
	static readonly int[][] LoginBonus = { new[] { 0, 0, 1, 1000 }, new[] { 0, 0, 1, 2000 }, new[] { 0, 0, 2, 1 }, new[] { 0, 0, 1, 3000 },
		new[] { 0, 0, 0, 10 }, new[] { 0, 0, 1, 5000 }, new[] { 0, 0, 2, 3 } };
	/// <summary>Crystal packs of Soomla/Store/CrystalStoreAsset.cs: product id to paid and free crystals.</summary>
	static readonly Dictionary<string, int[]> Packs = new Dictionary<string, int[]> {
		["crystal0001"] = new[] { 1, 0 }, ["crystal0002"] = new[] { 5, 1 }, ["crystal0003"] = new[] { 12, 2 },
		["crystal0004"] = new[] { 44, 6 }, ["crystal0005"] = new[] { 89, 11 }, ["crystal0006"] = new[] { 135, 15 } };
	/// <summary>Gacha kinds of ContentData.GATYA_SELECT_LIST: type to crystal price, smile price, rarity drawn.</summary>
	static readonly Dictionary<int, int[]> Gacha = new Dictionary<int, int[]> {
		[1] = new[] { 1, 0, 1 }, [2] = new[] { 3, 0, 2 }, [3] = new[] { 5, 0, 3 }, [11] = new[] { 0, 5000, 1 }, [12] = new[] { 0, 30000, 2 } };
	/// <summary>Supporters offered when there are not enough players (uid_friend, uname, select_cid, rank).</summary>
	static readonly object[][] Guests = { new object[] { "9000000001", "Guest A", 1, 1 }, new object[] { "9000000002", "Guest B", 3, 2 }, new object[] { "9000000003", "Guest C", 5, 3 } };

	void handle(Call c)
	{
		var p = c.P;
		if (p == null && c.Type != 101 && c.Type != 401 && c.Type != 402) return;
		if (p != null) rollWeek(p, c.Now);
		var r = c.Req;
		switch (c.Type) {
		case 101: case 206: case 208: case 209: case 316: case 353: break;
		case 201: userInfos(c); break;
		case 203: c.Out.AddRange(rankingEntries(p, c.Now)); break;
		case 205: c.Out.AddRange(Events.Select(e => eventEntry(p, e))); break;
		case 207: supporters(c); break;
		case 210: c.Out.AddRange(p.Friends.Keys.ToList().Select(f => p.FriendEntry(f, FindPlayerLocked(f)))); break;
		case 212: c.Out.AddRange(p.Infos.Select(i => p.Entry(112, i))); c.Out.AddRange(p.Mails.Select(m => p.Entry(113, m))); break;
		case 301: mailStatus(c, Ints(r, "no_mail"), r.I("status")); break;
		case 302: infoStatus(c, Ints(r, "no_info"), r.I("status")); break;
		case 303: rankingEntry(c, r.I("no_ranking"), r.I("select_cid_ranking")); break;
		case 304: storyStatus(c, r.I("chapter"), r.I("selection"), r.I("flag_status")); break;
		case 305: score(c); break;
		case 306: friendApply(c, r.S("uid_friend")); break;
		case 307:
			foreach (int n in Ints(r, "item_get_number")) {
				var item = p.Item(n);
				if (item != null) { item["flag_status"] = r.I("flag_status"); c.Items.Add(item); }
			}
			break;
		case 308: sell(c, Ints(r, "item_get_number")); break;
		case 309: gradeUp(c, r.I("item_get_number"), Ints(r, "sub_item_get_number")); break;
		case 310: equip(c, p.GoodsUnit, 0, r, 11, 107); break;
		case 311: gachaDraw(c, r.I("type_gatya")); break;
		case 312: friendDelete(c, Strs(r, "uid_friend")); break;
		case 313: friendAccept(c, Strs(r, "uid_friend")); break;
		case 314:
			for (int cid = 1; cid <= 6; cid++) {
				Rec from, to;
				if (!p.Units.TryGetValue(r.I("from_id_unit_costume") * 10 + cid, out from) || !p.Units.TryGetValue(r.I("to_id_unit_costume") * 10 + cid, out to)) continue;
				for (int k = 0; k < 4; k++) to["id_parts_" + k] = from.I("id_parts_" + k);
				c.Out.Add(p.Entry(106, to));
			}
			break;
		case 315: gachaEntry(c, r.I("type_gatya")); break;
		case 317: friendFavorite(c, Strs(r, "uid_friend"), r.I("state_friend")); break;
		case 318: p.Flags[r.I("type_flag")] = r.I("value_flag"); c.Out.Add(p.FlagEntry(r.I("type_flag"))); break;
		case 319: {
			Rec unit;
			if (!p.Units.TryGetValue(r.I("id_unit_costume") * 10 + r.I("cid"), out unit)) { c.Error(31901, "no such unit"); break; }
			equip(c, unit, r.I("cid"), r, 1, 106);
			break;
		}
		case 320:
			foreach (long no in Ints(r, "no_event")) {
				var e = Events.FirstOrDefault(x => x.L("no_event") == no);
				if (e == null) continue;
				p.EventStates[no] = new Rec { ["flag_status"] = r.I("status"), ["read_date"] = r.I("status") >= 1 ? c.Now : 0L };
				c.Out.Add(eventEntry(p, e));
			}
			break;
		case 321: purchaseEntry(c, r.S("type_charge_amount")); break;
		case 351:
			if (p.Status.L("chage_uname_date") > 0 && c.Now - p.Status.L("chage_uname_date") < 30 * Day) { c.Error(35101, "name changed within 30 days"); break; }
			p.Status["uname"] = r.S("uname");
			p.Status["chage_uname_date"] = c.Now;
			c.StatusChanged = true;
			break;
		case 352: liveStart(c, r.I("mid"), r.I("challenge_level")); break;
		case 354:
			if (!p.SpendCrystals(r.I("use_crystal"))) { c.Error(35401, "not enough crystals"); break; }
			if (r.I("use_type") == 1) { p.StaminaFull = c.Now; c.StaminaChanged = true; }
			c.StatusChanged = true;
			break;
		case 355: purchaseResult(c, r.S("key")); break;
		case 356: case 357: {
			int n = r.I("use_possession_crystal");
			if (n <= 0 || !p.SpendCrystals(n)) { c.Error(c.Type == 356 ? 35601 : 35701, "not enough crystals"); break; }
			if (c.Type == 356) p.Status["max_costume"] = p.Status.I("max_costume") + 3 * n;
			else p.Status["max_goods"] = p.Status.I("max_goods") + 10 * n;
			c.StatusChanged = true;
			break;
		}
		case 358: p.Status["select_cid"] = r.I("select_cid"); p.Status["change_cid_date"] = c.Now; c.StatusChanged = true; break;
		case 381:
			if (p.LiveMid == r.I("mid") && p.LiveLevel == r.I("challenge_level") && p.LiveStamina > 0) {
				p.AddStamina(p.LiveStamina, c.Now);
				p.LiveStamina = 0;
			}
			c.StaminaChanged = true;
			break;
		case 401: restore(c, r.S("restore_code")); break;
		case 402: create(c, r); break;
		case 403: {
			if (p.RestoreCode != null) restoreCodes.Remove(p.RestoreCode);
			string code;
			do { code = newCode(10, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"); } while (restoreCodes.ContainsKey(code));
			p.RestoreCode = code;
			p.RestoreCodeDate = c.Now + 36 * 3600000L;
			restoreCodes[code] = p.Uid;
			c.Out.Add(new Rec { ["type"] = 403, ["uid"] = p.Uid, ["restore_code"] = code, ["restore_code_date"] = p.RestoreCodeDate });
			break;
		}
		case 404: {
			Rec gift;
			string code = (r.S("serial_code") ?? "").Trim();
			if (!SerialCodes.TryGetValue(code, out gift)) { c.Error(40401, "unknown serial code"); break; }
			if (!p.Serials.Add(code)) { c.Error(40402, "serial code already used"); break; }
			c.Out.Add(p.Entry(112, addInfo(p, gift.S("title") ?? "Serial code present", "A present for your serial code.", gift.I("cid"), gift.I("pid"), gift.I("id_item"), gift.I("num"), true)));
			break;
		}
		case 405: {
			string code = (r.S("inviting_code") ?? "").Trim();
			var inviter = players.Values.FirstOrDefault(q => q != p && q.InvitingCode == code);
			if (inviter == null) { c.Error(40501, "unknown inviting code"); break; }
			if (p.InviteUsed) { c.Error(40502, "inviting code already entered"); break; }
			p.InviteUsed = true;
			addInfo(inviter, "Invitation present", "A friend used your inviting code.", 0, 0, 2, 5, true);
			c.Out.Add(p.Entry(112, addInfo(p, "Invitation present", "A present for your inviting code.", 0, 0, 2, 5, true)));
			break;
		}
		default: c.Error(0, "unknown request " + c.Type); break;
		}
	}

	Player FindPlayerLocked(string uid) { Player q; return uid != null && players.TryGetValue(uid, out q) ? q : null; }

	static List<int> Ints(Rec r, string key)
	{
		object v;
		if (!r.TryGetValue(key, out v) || v == null) return new List<int>();
		var list = v as List<object>;
		return list != null ? list.Select(x => Convert.ToInt32(x, CultureInfo.InvariantCulture)).ToList() : new List<int> { r.I(key) };
	}

	static List<string> Strs(Rec r, string key)
	{
		object v;
		if (!r.TryGetValue(key, out v) || v == null) return new List<string>();
		var list = v as List<object>;
		return list != null ? list.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)).ToList() : new List<string> { r.S(key) };
	}

	static DateTime local(long ms) { return DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime; }
	static long toMs(DateTime localTime) { return new DateTimeOffset(localTime).ToUnixTimeMilliseconds(); }
	static long weekStart(long now)
	{
		var d = local(now).Date;
		return toMs(d.AddDays(-(((int)d.DayOfWeek + 6) % 7)));
	}
	static int rankingNo(long now) { return (int)(weekStart(now) / (7 * Day)); }

	// ---- grants and items ----

	Rec addItem(Call c, int cid, int pid, int idItem, int level = 1)
	{
		var p = c.P;
		var item = new Rec { ["item_get_number"] = p.NextItem++, ["cid"] = cid, ["pid"] = pid, ["id_item"] = idItem, ["flag_status"] = 0,
			["level_costume"] = level, ["experience_point_costume"] = 0 };
		p.Items.Add(item);
		p.Got.Add(cid + "," + pid + "," + idItem);
		c.Items.Add(item);
		return item;
	}

	/// <summary>UserStatusData.IsItemMax: costumes count per cid and pid, goods per pid.</summary>
	static bool boxFull(Player p, int cid, int pid)
	{
		if (pid < 11) return p.Items.Count(i => i.I("cid") == cid && i.I("pid") == pid) >= p.Status.I("max_costume");
		return p.Items.Count(i => i.I("pid") == pid) >= p.Status.I("max_goods");
	}

	void grant(Call c, int cid, int pid, int idItem, int num)
	{
		var p = c.P;
		if (cid == 0 && pid == 0) {
			if (idItem == 0) { p.AddStamina(num, c.Now); c.StaminaChanged = true; }
			else if (idItem == 1) p.Status["possession_smile"] = Math.Min(p.Status.I("max_smile"), p.Status.I("possession_smile") + num);
			else if (idItem == 2) p.Status["possession_crystal"] = p.Status.I("possession_crystal") + num;
			c.StatusChanged = true;
			return;
		}
		for (int i = 0; i < Math.Max(num, 1); i++) addItem(c, cid, pid, idItem);
	}

	/// <summary>The error a present of this item meets (30201 box full, 30202 stamina full), or 0.</summary>
	int presentError(Player p, int cid, int pid, int idItem, long now)
	{
		if (cid == 0 && pid == 0) return idItem == 0 && p.Stamina(now) >= p.MaxStamina ? 30202 : 0;
		return boxFull(p, cid, pid) ? 30201 : 0;
	}

	static Rec pick(IEnumerable<Rec> rows, Random random)
	{
		var list = rows.ToList();
		return list.Count == 0 ? null : list[random.Next(list.Count)];
	}

	// ---- 201, 402, 401 ----

	void userInfos(Call c)
	{
		var p = c.P;
		int today = int.Parse(local(c.Now).ToString("yyyyMMdd", CultureInfo.InvariantCulture));
		if (p.BonusDay != today) {
			p.BonusDay = today;
			int count = p.Status.I("count_login_bonus") + 1;
			int day = (count - 1) % 7 + 1;
			p.Status["count_login_bonus"] = count;
			if (day == 1) Array.Clear(p.BonusTaken, 0, p.BonusTaken.Length);
			p.BonusTaken[day] = c.Now;
			var b = LoginBonus[day - 1];
			grant(c, b[0], b[1], b[2], b[3]);
			for (int d = 1; d <= 7; d++) {
				b = LoginBonus[d - 1];
				c.Out.Add(new Rec { ["type"] = 111, ["uid"] = p.Uid, ["id_no_login_bonus"] = 1, ["id_num_login_bonus"] = d, ["cid"] = b[0], ["pid"] = b[1],
					["id_item"] = b[2], ["num"] = b[3], ["last_date"] = p.BonusTaken[d] });
			}
		}
		if (p.WeekReward > 0) {
			int num = 1000 * p.WeekReward;
			// WMLoginBonus: the reward waits in the news, received with 302.
			addInfo(p, "Weekly challenge reward", "Last week's reward: $item$.", 0, 0, 1, num, true);
			c.Out.Add(new Rec { ["type"] = 127, ["cid"] = 0, ["pid"] = 0, ["id_item"] = 1, ["num"] = num, ["no_class"] = p.WeekReward });
			p.WeekReward = 0;
		}
		c.StatusChanged = c.StaminaChanged = true;
		c.Out.AddRange(p.FlagEntries());
		c.Out.AddRange(p.Stories.Select(s => p.Entry(104, s)));
		c.Out.AddRange(p.Characters.Values.Select(x => p.Entry(105, x)));
		c.Out.AddRange(p.Units.Values.Select(u => p.Entry(106, u)));
		c.Out.Add(p.Entry(107, p.GoodsUnit));
		foreach (var item in p.Items) c.Out.Add(p.Entry(108, item));
		foreach (string got in p.Got) {
			var k = got.Split(',');
			c.Out.Add(new Rec { ["type"] = 109, ["uid"] = p.Uid, ["cid"] = int.Parse(k[0]), ["pid"] = int.Parse(k[1]), ["id_item"] = int.Parse(k[2]), ["flag_get"] = 1 });
		}
		c.Out.AddRange(p.Friends.Keys.ToList().Select(f => p.FriendEntry(f, FindPlayerLocked(f))));
		c.Out.AddRange(p.Infos.Select(i => p.Entry(112, i)));
		c.Out.AddRange(p.Mails.Select(m => p.Entry(113, m)));
		c.Out.AddRange(p.Music.Select(m => p.Entry(114, m)));
		c.Out.AddRange(rankingEntries(p, c.Now));
		c.Out.AddRange(Events.Select(e => eventEntry(p, e)));
		c.Out.Add(weeklyEntry(p));
		c.Out.Add(new Rec { ["type"] = 411, ["inviting_code"] = p.InvitingCode });
	}

	string newUid()
	{
		string uid;
		do { uid = newCode(1, "12345678") + newCode(9, "0123456789"); } while (players.ContainsKey(uid));
		return uid;
	}

	void create(Call c, Rec r)
	{
		long now = c.Now;
		var p = new Player { Uid = newUid(), StaminaFull = now };
		c.P = p;
		int cid0 = r.I("select_cid") >= 1 && r.I("select_cid") <= 6 ? r.I("select_cid") : 1;
		var rank1 = Master.RankRow(1);
		p.Status = new Rec { ["uname"] = r.S("uname"), ["chage_uname_date"] = 0L, ["rank"] = 1, ["experience_point"] = 0, ["max_crystal"] = 9999,
			["possession_crystal_charge"] = 0, ["possession_crystal"] = 10, ["max_smile"] = 999999, ["possession_smile"] = 10000, ["charge_amount"] = 0,
			["change_cid_date"] = now, ["select_cid"] = cid0, ["select_cid_ranking"] = 0, ["equipment_id_photo"] = 0, ["equipment_id_unit_costume"] = 1,
			["equipment_id_unit_goods"] = 1, ["max_costume"] = 10, ["max_goods"] = 50, ["max_take_photo"] = rank1 != null ? rank1.I("num_take_photo") : 3,
			["max_photo"] = 10, ["max_friend"] = 30, ["max_unit_costume"] = 5, ["max_unit_goods"] = 1, ["count_login_bonus"] = 0 };
		p.Flags[1] = 1;	// ContentData.EnumUserFlag.TutorialEnd: the tutorial is played before the name is entered
		for (int cid = 1; cid <= 6; cid++) {
			p.Characters[cid] = new Rec { ["cid"] = cid, ["passion_charactor"] = 0, ["rank"] = 1 };
			for (int unit = 1; unit <= 5; unit++)
				p.Units[unit * 10 + cid] = new Rec { ["id_unit_costume"] = unit, ["cid"] = cid, ["type_item"] = 0, ["type_item_value"] = 0L, ["unit_name"] = "Unit " + unit,
					["id_parts_0"] = 0, ["id_parts_1"] = 0, ["id_parts_2"] = 0, ["id_parts_3"] = 0 };
		}
		p.GoodsUnit = new Rec { ["id_unit_goods"] = 1, ["cid_add_parameter"] = 0, ["value_add_parameter"] = 0, ["id_parts_0"] = 0, ["id_parts_1"] = 0, ["id_parts_2"] = 0, ["id_parts_3"] = 0 };
		foreach (var m in Master.Music)
			p.Music.Add(new Rec { ["mid"] = m.I("mid"), ["challenge_level"] = m.I("challenge_level"), ["flag_state_liberty"] = 2, ["cid"] = 0, ["top_rank"] = 0,
				["top_score"] = 0, ["combo_count"] = 0, ["num_full_combo"] = 0, ["count_play"] = 0, ["count_clear_d"] = 0, ["count_clear_c"] = 0,
				["count_clear_b"] = 0, ["count_clear_a"] = 0, ["count_clear_s"] = 0, ["count_clear_ss"] = 0 });
		var first = Master.Story.FirstOrDefault(s => s.I("chapter") != 999);
		if (first != null) p.Stories.Add(storyRow(first.I("chapter"), first.I("selection"), 1));
		do { p.InvitingCode = newCode(8, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"); } while (players.Values.Any(q => q.InvitingCode == p.InvitingCode));
		// The tutorial's gifts (UserItemData.GetTutorialCostume / GetTutorialGoods); -1 is "none".
		if (r.I("costume_cid") > 0 && r.I("costume_pid") > 0) {
			var costume = addItem(c, r.I("costume_cid"), r.I("costume_pid"), r.I("costume_id_item"));
			Rec unit;
			if (r.I("costume_pid") <= 4 && p.Units.TryGetValue(10 + r.I("costume_cid"), out unit)) unit["id_parts_" + (r.I("costume_pid") - 1)] = costume.I("item_get_number");
		}
		for (int n = 1; n <= 6; n++)
			if (r.I("goods_pid_" + n) > 0) addItem(c, r.I("goods_cid_" + n), r.I("goods_pid_" + n), r.I("goods_id_item_" + n));
		c.Items.Clear();
		players[p.Uid] = p;
		c.Tail = newSession(p.Uid);
		c.Out.Add(new Rec { ["type"] = 402, ["uid"] = p.Uid });
	}

	/// <summary>401: the player behind the code moves to the asking device under a new uid; the old sessions end.</summary>
	void restore(Call c, string code)
	{
		string uid;
		Player p;
		if (code == null || !restoreCodes.TryGetValue(code.Trim(), out uid) || !players.TryGetValue(uid, out p)) { c.Error(40101, "unknown code"); return; }
		restoreCodes.Remove(code.Trim());
		p.RestoreCode = null;
		if (p.RestoreCodeDate < c.Now) { c.Error(40102, "code expired"); return; }
		string oldUid = p.Uid, fresh = newUid();
		players.Remove(oldUid);
		p.Uid = fresh;
		players[fresh] = p;
		foreach (var tail in sessions.Where(kv => kv.Value == oldUid).Select(kv => kv.Key).ToList()) sessions.Remove(tail);
		foreach (var q in players.Values) {
			Rec f;
			if (q.Friends.TryGetValue(oldUid, out f)) { q.Friends.Remove(oldUid); q.Friends[fresh] = f; }
		}
		c.P = p;
		c.Tail = newSession(fresh);
		c.Out.Add(new Rec { ["type"] = 401, ["uid"] = fresh, ["old_uid"] = oldUid });
	}

	// ---- stamina, live, score ----

	void liveStart(Call c, int mid, int level)
	{
		var p = c.P;
		var m = Master.MusicRow(mid, level);
		int cost = m != null ? m.I("use_stamina") : 0;
		if (p.Stamina(c.Now) < cost) { c.Error(35201, "not enough stamina"); return; }
		p.StaminaFull = Math.Max(p.StaminaFull, c.Now) + cost * Player.StaminaSeconds * 1000L;
		p.LiveMid = mid; p.LiveLevel = level; p.LiveStamina = cost;
		c.StaminaChanged = true;
	}

	void score(Call c)
	{
		var p = c.P;
		var r = c.Req;
		int mid = r.I("mid"), level = r.I("challenge_level"), cid = r.I("cid"), rank = r.I("rank"), points = r.I("score");
		bool failed = rank < 0;
		p.LiveStamina = 0;
		var row = p.Music.FirstOrDefault(m => m.I("mid") == mid && m.I("challenge_level") == level);
		if (row == null) {
			row = new Rec { ["mid"] = mid, ["challenge_level"] = level, ["flag_state_liberty"] = 2, ["top_rank"] = 0, ["top_score"] = 0, ["cid"] = cid };
			p.Music.Add(row);
		}
		row["count_play"] = row.I("count_play") + 1;
		string[] clears = { "count_clear_d", "count_clear_c", "count_clear_b", "count_clear_a", "count_clear_s", "count_clear_ss" };
		for (int k = 0; k < clears.Length; k++) row[clears[k]] = row.I(clears[k]) + (!failed && rank >= k + 1 ? 1 : 0);
		if (!failed && points > row.I("top_score")) { row["top_score"] = points; row["top_rank"] = rank; row["cid"] = cid; }
		row["combo_count"] = Math.Max(row.I("combo_count"), r.I("combo_count"));
		row["num_full_combo"] = row.I("num_full_combo") + (!failed && r.I("flag_full_combo") == 1 ? 1 : 0);
		c.Out.Add(p.Entry(114, row));

		var m = Master.MusicRow(mid, level);
		int exp = m == null ? 10 : m.I(failed ? "get_exp_failed" : "get_exp_success_base");
		int smile = failed ? 0 : points / 100;
		p.Status["experience_point"] = p.Status.I("experience_point") + exp;
		p.Status["possession_smile"] = Math.Min(p.Status.I("max_smile"), p.Status.I("possession_smile") + smile);
		c.StatusChanged = c.StaminaChanged = true;
		rankUp(c);
		Rec chara;
		if (!failed && p.Characters.TryGetValue(cid, out chara)) {
			chara["passion_charactor"] = chara.I("passion_charactor") + 1;
			c.Out.Add(p.Entry(105, chara));
		}
		if (!failed) {
			// Goods for the rank (ResultMenu shows one per rank step), a costume for the live's item box.
			for (int k = 0; k < Math.Min(rank, 6); k++) {
				var g = pick(Master.Goods.Where(x => x.I("level_item") == 1 && x.I("rare") > 0 && x.I("id_item") > 0), random);
				if (g != null && !boxFull(p, g.I("cid"), g.I("pid"))) addItem(c, g.I("cid"), g.I("pid"), g.I("id_item"));
			}
			if (r.I("flag_item") == 1) {
				var x = pick(Master.Costume.Where(y => y.I("level_item") == 1 && y.I("id_item") > 0), random);
				if (x != null && !boxFull(p, x.I("cid"), x.I("pid"))) addItem(c, x.I("cid"), x.I("pid"), x.I("id_item"));
			}
			p.WeekPoint++;
		}
		c.Out.Add(weeklyEntry(p));
		if (p.RankingNo == rankingNo(c.Now) && p.RankingCid > 0) {
			p.RankingScore += points;
			c.Out.AddRange(rankingEntries(p, c.Now));
		}
		c.Out.Add(new Rec { ["type"] = 117, ["uid"] = p.Uid, ["mid"] = mid, ["challenge_level"] = level, ["music_date"] = c.Now, ["cid"] = cid,
			["cid_ranking"] = p.RankingCid, ["bad_count"] = r.I("bad_count"), ["good_count"] = r.I("good_count"), ["greate_count"] = r.I("great_count"),
			["excellent_count"] = r.I("excellent_count"), ["combo_count"] = r.I("combo_count"), ["rank"] = rank, ["score"] = points, ["gain_exp"] = exp,
			["gain_smile"] = smile, ["gain_passion_charactor"] = failed ? "0" : "1", ["flag_full_combo"] = r.I("flag_full_combo") });
	}

	/// <summary>master_rank.need_exp_value is the total experience that completes a rank.</summary>
	void rankUp(Call c)
	{
		var p = c.P;
		while (true) {
			var now = Master.RankRow(p.Status.I("rank"));
			var next = Master.RankRow(p.Status.I("rank") + 1);
			if (now == null || next == null || p.Status.I("experience_point") < now.I("need_exp_value")) return;
			p.Status["rank"] = next.I("rank");
			p.Status["max_take_photo"] = next.I("num_take_photo");
			p.MaxStamina += next.I("up_value_stamina");
			p.StaminaFull = c.Now;
		}
	}

	// ---- mail, info, events, story, ranking ----

	void mailStatus(Call c, List<int> numbers, int status)
	{
		var p = c.P;
		foreach (int n in numbers) {
			var mail = p.Mails.FirstOrDefault(m => m.I("no_mail") == n);
			if (mail == null) continue;
			// Read (2) or kept (3) from new or unread: MailDialog checks the item can be taken before
			// either, and shows a kept mail as read (UserMailData.IsRead).
			if ((status == 2 || status == 3) && mail.I("flag_state") <= 1) {
				var m = Master.MailRow(mail.I("id_mail"));
				if (m != null && m.I("num") > 0) grant(c, m.I("cid"), m.I("pid"), m.I("id_item"), m.I("num"));
				mail["read_date"] = c.Now;
			}
			if (status == 4) { mail["delete_date"] = c.Now; p.Mails.Remove(mail); }
			mail["flag_state"] = status;
			c.Out.Add(p.Entry(113, mail));
		}
	}

	void infoStatus(Call c, List<int> numbers, int status)
	{
		var p = c.P;
		var infos = numbers.Select(n => p.Infos.FirstOrDefault(i => i.I("no_info") == n)).Where(i => i != null).ToList();
		foreach (var info in infos) {
			int err = status == 2 && info.I("flag_state") <= 1 && info.I("genre") == 2 ? presentError(p, info.I("cid"), info.I("pid"), info.I("id_item"), c.Now) : 0;
			if (err != 0) { c.Error(err, err == 30201 ? "item box full" : "stamina full"); return; }
		}
		foreach (var info in infos) {
			if (status == 2 && info.I("flag_state") <= 1 && info.I("genre") == 2) grant(c, info.I("cid"), info.I("pid"), info.I("id_item"), info.I("num"));
			if (status == 4) p.Infos.Remove(info);
			info["flag_state"] = status;
			c.Out.Add(p.Entry(112, info));
		}
	}

	static Rec eventEntry(Player p, Rec e)
	{
		Rec state;
		p.EventStates.TryGetValue(e.L("no_event"), out state);
		return p.Entry(119, e).Set("flag_status", state != null ? state.I("flag_status") : 0).Set("read_date", state != null ? state.L("read_date") : 0L);
	}

	static Rec storyRow(int chapter, int selection, int status)
	{
		return new Rec { ["chapter"] = chapter, ["selection"] = selection, ["flag_status"] = status, ["clear_count"] = 0, ["clear_date"] = 0L };
	}

	/// <summary>304: the story takes the status; a clear (3) opens the next story of master_story as new (1).</summary>
	void storyStatus(Call c, int chapter, int selection, int status)
	{
		var p = c.P;
		var row = p.Stories.FirstOrDefault(s => s.I("chapter") == chapter && s.I("selection") == selection);
		if (row == null) p.Stories.Add(row = storyRow(chapter, selection, status));
		row["flag_status"] = Math.Max(row.I("flag_status"), status);
		if (status == 3) {
			row["clear_count"] = row.I("clear_count") + 1;
			row["clear_date"] = c.Now;
			var order = Master.Story.Where(s => s.I("chapter") != 999).ToList();
			int at = order.FindIndex(s => s.I("chapter") == chapter && s.I("selection") == selection);
			if (at >= 0 && at + 1 < order.Count) {
				var next = order[at + 1];
				if (!p.Stories.Any(s => s.I("chapter") == next.I("chapter") && s.I("selection") == next.I("selection"))) {
					var added = storyRow(next.I("chapter"), next.I("selection"), 1);
					p.Stories.Add(added);
					c.Out.Add(p.Entry(104, added));
				}
			}
		}
		c.Out.Add(p.Entry(104, row));
	}

	/// <summary>Type 116: row 0 is the player's own entry with the date windows, rows 1..6 the members by total score.</summary>
	List<Rec> rankingEntries(Player p, long now)
	{
		long start = weekStart(now), end = start + 7 * Day - 1;
		int no = rankingNo(now);
		Func<int, int, int, long, Rec> row = (order, selected, cid, points) => new Rec { ["type"] = 116, ["uid"] = p.Uid, ["no_ranking"] = no,
			["select_cid_ranking"] = selected, ["cid"] = cid, ["entry_start_date"] = start, ["entry_end_date"] = end, ["event_start_date"] = start,
			["event_end_date"] = end, ["rank_order"] = order, ["score"] = points };
		bool entered = p.RankingNo == no;
		var rows = new List<Rec> { row(0, entered ? p.RankingCid : 0, p.Status.I("select_cid"), entered ? p.RankingScore : 0L) };
		var totals = Enumerable.Range(1, 6).Select(cid => new { cid, score = players.Values.Where(q => q.RankingNo == no && q.RankingCid == cid).Sum(q => q.RankingScore) })
			.OrderByDescending(t => t.score).ThenBy(t => t.cid).ToList();
		for (int i = 0; i < totals.Count; i++) rows.Add(row(i + 1, totals[i].cid, totals[i].cid, totals[i].score));
		return rows;
	}

	void rankingEntry(Call c, int no, int cid)
	{
		var p = c.P;
		if (no != rankingNo(c.Now)) { c.Error(30302, "ranking entry closed"); return; }
		if (p.RankingNo == no && p.RankingCid > 0) { c.Error(30301, "member already chosen"); return; }
		p.RankingNo = no;
		p.RankingCid = cid;
		p.RankingScore = 0;
		p.Status["select_cid_ranking"] = cid;
		c.StatusChanged = true;
		c.Out.AddRange(rankingEntries(p, c.Now));
	}

	void rollWeek(Player p, long now)
	{
		long start = weekStart(now);
		if (p.WeekStart == start) return;
		if (p.WeekStart != 0 && p.WeekPoint > 0) p.WeekReward = weeklyClass(p.WeekPoint);
		p.WeekStart = start;
		p.WeekPoint = 0;
	}

	int weeklyClass(int points) { return Math.Min(Master.TopWeeklyClass, 1 + points / 10); }

	Rec weeklyEntry(Player p)
	{
		int cls = weeklyClass(p.WeekPoint);
		return new Rec { ["type"] = 126, ["limit_date"] = p.WeekStart + 7 * Day, ["next_point"] = cls < Master.TopWeeklyClass ? cls * 10 : -1,
			["no_class"] = cls, ["point"] = p.WeekPoint };
	}

	// ---- collection ----

	void sell(Call c, List<int> numbers)
	{
		var p = c.P;
		var items = numbers.Select(n => p.Item(n)).Where(i => i != null).ToList();
		if (items.Any(i => i.I("flag_status") == 2)) { c.Error(30801, "favourite item"); return; }
		if (items.Any(p.IsEquipped)) { c.Error(30802, "equipped item"); return; }
		foreach (var item in items) {
			var m = Master.Item(item.I("cid"), item.I("pid"), item.I("id_item"), item.I("level_costume"));
			p.Status["possession_smile"] = Math.Min(p.Status.I("max_smile"), p.Status.I("possession_smile") + (m != null ? m.I("value_sell") : 0));
			p.Items.Remove(item);
			item["flag_status"] = 3;
			c.Items.Add(item);
		}
		c.StatusChanged = true;
	}

	/// <summary>309: goods raise a costume's experience (point_up_value) for smile (consumption_smile, x1.1 or x1.2 by the costume's rarity).</summary>
	void gradeUp(Call c, int number, List<int> materials)
	{
		var p = c.P;
		var item = p.Item(number);
		var subs = materials.Select(n => p.Item(n)).Where(i => i != null && i != item).ToList();
		if (item == null) return;
		var master = Master.Item(item.I("cid"), item.I("pid"), item.I("id_item"), 1);
		int levelMax = master != null ? master.I("level_max") : 1, rare = master != null ? master.I("rare") : 1;
		if (item.I("level_costume") >= levelMax) { c.Error(30903, "costume at top level"); return; }
		if (subs.Any(p.IsEquipped)) { c.Error(30901, "material equipped"); return; }
		if (subs.Any(s => s.I("flag_status") == 2)) { c.Error(30902, "material is a favourite"); return; }
		int exp = 0, cost = 0;
		foreach (var s in subs) {
			var g = Master.Item(s.I("cid"), s.I("pid"), s.I("id_item"), s.I("level_costume"));
			if (g == null) continue;
			exp += g.I("point_up_value");
			int smile = g.I("consumption_smile");
			cost += rare == 3 ? smile * 12 / 10 : rare == 2 ? smile * 11 / 10 : smile;
		}
		if (p.Status.I("possession_smile") < cost) { c.Error(30904, "not enough smile"); return; }
		p.Status["possession_smile"] = p.Status.I("possession_smile") - cost;
		item["experience_point_costume"] = item.I("experience_point_costume") + exp;
		int pattern = master != null ? master.I("id_level_pattern") : 0;
		while (item.I("level_costume") < levelMax) {
			int need = Master.NeedExp(pattern, item.I("level_costume"));
			if (need < 0 || item.I("experience_point_costume") < need) break;
			item["level_costume"] = item.I("level_costume") + 1;
		}
		c.Items.Add(item);	// first: Collection.gradeUpComplete reads GetNewList()[0]
		foreach (var s in subs) { p.Items.Remove(s); s["flag_status"] = 3; c.Items.Add(s); }
		c.StatusChanged = true;
	}

	/// <summary>319 (costume unit, pid 1..4, same cid) and 310 (goods unit, pid 11..14).</summary>
	void equip(Call c, Rec unit, int cid, Rec r, int firstPid, int type)
	{
		var p = c.P;
		for (int k = 0; k < 4; k++) {
			int n = r.I("id_parts_" + k);
			if (n == 0) continue;
			var item = p.Item(n);
			if (item == null) { c.Error(31901, "item not owned"); return; }
			if (item.I("pid") != firstPid + k || (type == 106 && item.I("cid") != cid)) { c.Error(31902, "item does not fit the part"); return; }
		}
		for (int k = 0; k < 4; k++) unit["id_parts_" + k] = r.I("id_parts_" + k);
		c.Out.Add(p.Entry(type, unit));
	}

	// ---- gacha and purchase ----

	void gachaEntry(Call c, int kind)
	{
		var p = c.P;
		int[] g;
		if (!Gacha.TryGetValue(kind, out g)) { c.Error(31501, "unknown gacha"); return; }
		if (g[0] > 0 && !p.SpendCrystals(g[0])) { c.Error(31501, "not enough crystals"); return; }
		if (g[1] > 0) {
			if (p.Status.I("possession_smile") < g[1]) { c.Error(31502, "not enough smile"); return; }
			p.Status["possession_smile"] = p.Status.I("possession_smile") - g[1];
		}
		int paid;
		p.GachaPaid.TryGetValue(kind, out paid);
		p.GachaPaid[kind] = paid + 1;
		c.StatusChanged = true;
	}

	/// <summary>311: one costume of the paid kind's rarity; with a full box it comes as a present in the info list.</summary>
	void gachaDraw(Call c, int kind)
	{
		var p = c.P;
		int paid;
		if (!p.GachaPaid.TryGetValue(kind, out paid) || paid <= 0) return;
		p.GachaPaid[kind] = paid - 1;
		var rows = Master.Costume.Where(x => x.I("level_item") == 1 && x.I("id_item") > 0).ToList();
		var x0 = pick(rows.Where(x => x.I("rare") == Gacha[kind][2]), random) ?? pick(rows, random);
		if (x0 == null) return;
		if (boxFull(p, x0.I("cid"), x0.I("pid"))) c.Out.Add(p.Entry(112, addInfo(p, "Gacha present", "Your item box was full.", x0.I("cid"), x0.I("pid"), x0.I("id_item"), 1, true)));
		else addItem(c, x0.I("cid"), x0.I("pid"), x0.I("id_item"));
	}

	void purchaseEntry(Call c, string product)
	{
		var p = c.P;
		int[] pack;
		if (product == null || !Packs.TryGetValue(product, out pack)) { c.Error(35501, "unknown product"); return; }
		if (p.Crystals + pack[0] + pack[1] > p.Status.I("max_crystal")) { c.Error(32101, "crystals at the limit"); return; }
		string ticket = newCode(16, "0123456789abcdef");
		p.Tickets.Add(ticket);
		c.Out.Add(new Rec { ["type"] = 120, ["uid"] = p.Uid, ["no_purchase"] = ticket });
	}

	/// <summary>355: "itemId|price|no_purchase|orderId"; an order already credited is answered again without a second credit.</summary>
	void purchaseResult(Call c, string key)
	{
		var p = c.P;
		var parts = (key ?? "").TrimEnd('\0').Split('|');
		int[] pack;
		if (parts.Length < 4 || !Packs.TryGetValue(parts[0], out pack)) { c.Error(35501, "no such purchase"); return; }
		if (p.Orders.Contains(parts[3])) return;
		if (!p.Tickets.Remove(parts[2])) { c.Error(35501, "no such purchase ticket"); return; }
		p.Orders.Add(parts[3]);
		p.Status["possession_crystal_charge"] = p.Status.I("possession_crystal_charge") + pack[0];
		p.Status["possession_crystal"] = p.Status.I("possession_crystal") + pack[1];
		int price;
		p.Status["charge_amount"] = p.Status.I("charge_amount") + (int.TryParse(parts[1], out price) ? price : 0);
		c.StatusChanged = true;
	}

	// ---- friends and supporters ----

	Rec guest(string uid) { var g = Guests.FirstOrDefault(x => (string)x[0] == uid); return g == null ? null : new Rec { ["uname"] = g[1], ["select_cid"] = g[2], ["rank"] = g[3] }; }

	void setFriend(Player p, string other, int state, long now, Rec guestInfo = null)
	{
		Rec f;
		if (!p.Friends.TryGetValue(other, out f)) p.Friends[other] = f = new Rec { ["create_date"] = now };
		if (guestInfo != null) foreach (var kv in guestInfo) f[kv.Key] = kv.Value;
		f["state_friend"] = state;
	}

	/// <summary>306: a follow; a guest supporter or a player who already follows back becomes a friend.</summary>
	void friendApply(Call c, string target)
	{
		var p = c.P;
		if (target == null || target == p.Uid) return;
		if (p.FriendCount >= p.Status.I("max_friend")) { c.Error(30601, "friend list full"); return; }
		var q = FindPlayerLocked(target);
		var g = guest(target);
		if (q == null && g == null) return;
		if (q != null && q.FriendCount >= q.Status.I("max_friend")) { c.Error(30602, "partner's friend list full"); return; }
		Rec mine;
		int state = p.Friends.TryGetValue(target, out mine) ? mine.I("state_friend") : 0;
		if (state >= 20 && state <= 22) return;
		if (g != null) setFriend(p, target, 20, c.Now, g);
		else if (state == 10 || state == 11) { setFriend(p, target, 20, c.Now); setFriend(q, p.Uid, 20, c.Now); }
		else { setFriend(p, target, 1, c.Now); setFriend(q, p.Uid, 10, c.Now); }
		c.Out.Add(p.FriendEntry(target, q));
	}

	void friendAccept(Call c, List<string> targets)
	{
		var p = c.P;
		foreach (string t in targets) {
			Rec f;
			var q = FindPlayerLocked(t);
			if (!p.Friends.TryGetValue(t, out f) || (f.I("state_friend") != 10 && f.I("state_friend") != 11) || q == null) continue;
			if (p.FriendCount >= p.Status.I("max_friend")) { c.Error(31301, "friend list full"); return; }
			if (q.FriendCount >= q.Status.I("max_friend")) { c.Error(31302, "partner's friend list full"); return; }
			setFriend(p, t, 21, c.Now);
			setFriend(q, p.Uid, 20, c.Now);
			c.Out.Add(p.FriendEntry(t, q));
		}
	}

	void friendDelete(Call c, List<string> targets)
	{
		var p = c.P;
		foreach (string t in targets) {
			if (!p.Friends.ContainsKey(t)) continue;
			var q = FindPlayerLocked(t);
			setFriend(p, t, 30, c.Now);
			c.Out.Add(p.FriendEntry(t, q));
			p.Friends.Remove(t);
			if (q != null) q.Friends.Remove(p.Uid);
		}
	}

	/// <summary>317: a friend (20..22) becomes a friend (21) or favourite (22); a follower (10, 11) is only marked seen (11),
	/// as FriendList.clickFriend sends on opening a new follower.</summary>
	void friendFavorite(Call c, List<string> targets, int state)
	{
		var p = c.P;
		Rec f;
		Func<string, bool> fits = t => p.Friends.TryGetValue(t, out f) && (state == 11 ? f.I("state_friend") == 10 || f.I("state_friend") == 11
			: (state == 21 || state == 22) && f.I("state_friend") >= 20 && f.I("state_friend") <= 22);
		if (!targets.All(fits)) { c.Error(31701, "not a friend"); return; }
		foreach (string t in targets) {
			setFriend(p, t, state, c.Now);
			c.Out.Add(p.FriendEntry(t, FindPlayerLocked(t)));
		}
	}

	/// <summary>207: friends first, then other players, then guests; at most ten (type 410).</summary>
	void supporters(Call c)
	{
		var p = c.P;
		var uids = p.Friends.Where(kv => kv.Value.I("state_friend") >= 20 && kv.Value.I("state_friend") <= 22).Select(kv => kv.Key)
			.Concat(players.Keys.Where(u => u != p.Uid && !p.Friends.ContainsKey(u)))
			.Concat(Guests.Select(g => (string)g[0]).Where(u => !p.Friends.ContainsKey(u))).Distinct().Take(10);
		foreach (string u in uids) {
			var q = FindPlayerLocked(u);
			Rec info = q != null ? new Rec { ["uname"] = q.Status.S("uname"), ["select_cid"] = q.Status.I("select_cid"), ["rank"] = q.Status.I("rank") }
				: guest(u) ?? (p.Friends.ContainsKey(u) ? p.Friends[u] : null);
			if (info == null) continue;
			c.Out.Add(new Rec { ["type"] = 410, ["uid"] = p.Uid, ["uid_friend"] = u, ["uname"] = info.S("uname"), ["select_cid"] = info.I("select_cid"), ["rank"] = info.I("rank") });
		}
	}
}

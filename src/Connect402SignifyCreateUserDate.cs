/*
 * Sends request type 402 with a user name, a selected cid, a rank, one costume triple and six
 * goods triples, each triple being a cid, a pid and an item id. StartConnection passes all 24
 * values in the same order to SetSendDatas, which writes each one under its own ConnField key. The
 * finished payload is then set on a ConnectionBase for type 402, and the connection is started.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect402SignifyCreateUserDate
{
    public static int			IntConnectionDataType	=	402;
    /// <summary>
    /// The arguments are positional and all but uname are ints, so the compiler cannot catch two
    /// swapped values; the cid, pid, item order within each goods slot is what places each value
    /// under the right key.
    /// </summary>
    public static bool StartConnection(string uname, int selectCid, int rank, int costume_cid, int costume_pid, int costume_id_item, int goods_cid_1, int goods_pid_1, int goods_id_item_1, int goods_cid_2, int goods_pid_2, int goods_id_item_2, int goods_cid_3, int goods_pid_3, int goods_id_item_3, int goods_cid_4, int goods_pid_4, int goods_id_item_4, int goods_cid_5, int goods_pid_5, int goods_id_item_5, int goods_cid_6, int goods_pid_6, int goods_id_item_6, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         // The argument list must match SetSendDatas exactly; adding a field means changing both
         // signatures, this call and ConnField together.
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(uname, selectCid, rank, costume_cid, costume_pid, costume_id_item, goods_cid_1, goods_pid_1, goods_id_item_1, goods_cid_2, goods_pid_2, goods_id_item_2, goods_cid_3, goods_pid_3, goods_id_item_3, goods_cid_4, goods_pid_4, goods_id_item_4, goods_cid_5, goods_pid_5, goods_id_item_5, goods_cid_6, goods_pid_6, goods_id_item_6));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string uname, int selectCid, int rank, int costume_cid, int costume_pid, int costume_id_item, int goods_cid_1, int goods_pid_1, int goods_id_item_1, int goods_cid_2, int goods_pid_2, int goods_id_item_2, int goods_cid_3, int goods_pid_3, int goods_id_item_3, int goods_cid_4, int goods_pid_4, int goods_id_item_4, int goods_cid_5, int goods_pid_5, int goods_id_item_5, int goods_cid_6, int goods_pid_6, int goods_id_item_6)
    {
         // There are 24 assignments below, one per parameter, so every key is always present, even
         // when a goods slot holds zeros.
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(25);
         json[ConnField.Uname] = uname;
         json[ConnField.SelectCid] = selectCid;
         json[ConnField.Rank] = rank;
         // The costume is written as one cid, pid and item triple, the same shape each goods slot
         // uses.
         json[ConnField.CostumeCid] = costume_cid;
         json[ConnField.CostumePid] = costume_pid;
         json[ConnField.CostumeIdItem] = costume_id_item;
         // The goods slots are numbered from 1 to 6 in both parameter names and keys; for example,
         // goods_pid_3 is written under "goods_pid_3".
         json[ConnField.GoodsCid_1] = goods_cid_1;
         json[ConnField.GoodsPid_1] = goods_pid_1;
         json[ConnField.GoodsIdItem_1] = goods_id_item_1;
         json[ConnField.GoodsCid_2] = goods_cid_2;
         json[ConnField.GoodsPid_2] = goods_pid_2;
         json[ConnField.GoodsIdItem_2] = goods_id_item_2;
         json[ConnField.GoodsCid_3] = goods_cid_3;
         json[ConnField.GoodsPid_3] = goods_pid_3;
         json[ConnField.GoodsIdItem_3] = goods_id_item_3;
         json[ConnField.GoodsCid_4] = goods_cid_4;
         json[ConnField.GoodsPid_4] = goods_pid_4;
         json[ConnField.GoodsIdItem_4] = goods_id_item_4;
         json[ConnField.GoodsCid_5] = goods_cid_5;
         json[ConnField.GoodsPid_5] = goods_pid_5;
         json[ConnField.GoodsIdItem_5] = goods_id_item_5;
         json[ConnField.GoodsCid_6] = goods_cid_6;
         json[ConnField.GoodsPid_6] = goods_pid_6;
         json[ConnField.GoodsIdItem_6] = goods_id_item_6;
		return json;
	}
	/// <summary>
	/// Key strings for the type 402 payload; renaming one changes what the request sends.
	/// </summary>
	public class ConnField
	{
		public static string Uname = "uname";
		public static string SelectCid = "select_cid";
		public static string Rank = "rank";
		public static string CostumeCid = "costume_cid";
		public static string CostumePid = "costume_pid";
		public static string CostumeIdItem = "costume_id_item";
		public static string GoodsCid_1 = "goods_cid_1";
		public static string GoodsPid_1 = "goods_pid_1";
		public static string GoodsIdItem_1 = "goods_id_item_1";
		public static string GoodsCid_2 = "goods_cid_2";
		public static string GoodsPid_2 = "goods_pid_2";
		public static string GoodsIdItem_2 = "goods_id_item_2";
		public static string GoodsCid_3 = "goods_cid_3";
		public static string GoodsPid_3 = "goods_pid_3";
		public static string GoodsIdItem_3 = "goods_id_item_3";
		public static string GoodsCid_4 = "goods_cid_4";
		public static string GoodsPid_4 = "goods_pid_4";
		public static string GoodsIdItem_4 = "goods_id_item_4";
		public static string GoodsCid_5 = "goods_cid_5";
		public static string GoodsPid_5 = "goods_pid_5";
		public static string GoodsIdItem_5 = "goods_id_item_5";
		public static string GoodsCid_6 = "goods_cid_6";
		public static string GoodsPid_6 = "goods_pid_6";
		public static string GoodsIdItem_6 = "goods_id_item_6";
	}
}

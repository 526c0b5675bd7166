/*
 * Static helpers for item ids: comparers for sorting int and long values, range checks for
 * character ids and per-character part ids, conversion of a costume's character/part pair into a
 * flat index, sorting of a (cid, pid, id_item) triple into an item type, and a capacity check
 * before an item is granted. CheckItemGet ties these together. It gets the item type from
 * GetItemDataType and asks the user status data whether that kind is at its limit. If so, it opens
 * the matching dialog and returns false so the caller can stop. Both ids are 1-based in the range
 * checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DataUtility
{
    public DataUtility()
    {
    }

    /// <summary>
    /// Orders ints ascending by returning the sign of x minus y; NumberDescComparer below swaps the
    /// operands for descending order.
    /// </summary>
    public class NumberAscComparer : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            return x - y;
        }
    }

    public class NumberDescComparer : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            return y - x;
        }
    }

    /// <summary>
    /// The long variants use CompareTo because the difference of two longs cannot be returned as an
    /// int.
    /// </summary>
    public class NumberAscComparerLong : IComparer<long>
    {
        public int Compare(long x, long y)
        {
            return x.CompareTo(y);
        }
    }

    public class NumberDescComparerLong : IComparer<long>
    {
        public int Compare(long x, long y)
        {
            return y.CompareTo(x);
        }
    }

    /// <summary>
    /// 指定したキャラIDが入手可能なIDかどうかを返却する
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    public static bool isInRangeCid(short cid)
    {
        // Character ids are 1-based: 0 and negatives are rejected, and MAIN_CHARACTOR_NUM itself
        // is the last valid id.
        return 0 < cid && cid <= ContentData.MAIN_CHARACTOR_NUM;
    }

    /// <summary>
    /// 指定したキャラIDとパーツIDが入手可能なIDかどうかを返却する
    /// </summary>
    /// <param name="cid"></param>
    /// <param name="pid"></param>
    /// <returns></returns>
    public static bool isInRangeCidAndPid(ContentData.EnumItemDataType partsType, short cid = 0, short pid = 0)
    {
        // Forwards the enum's underlying value to the short overload, so both overloads share one
        // set of rules.
        return isInRangeCidAndPid((short)partsType, cid, pid);
    }

    /// <summary>
    /// 指定したキャラIDとパーツIDが入手可能なIDかどうかを返却する
    /// </summary>
    /// <param name="cid"></param>
    /// <param name="pid"></param>
    /// <returns></returns>
    public static bool isInRangeCidAndPid(short type_item, short cid = 0, short pid = 0)
    {
        int partsNum = 0;

        // Only costume and goods have per-character parts; every other type is valid only when it
        // names no character, and pid is then ignored.
        switch (type_item)
        {
            case (int)ContentData.EnumItemDataType.TypeItemCostume:
                partsNum = ContentData.COSTUME_PARTS_NUM;
                break;
            case (int)ContentData.EnumItemDataType.TypeItemGoods:
                partsNum = ContentData.GOODS_PARTS_NUM;
                break;
            default:
                return cid == 0;
        }

        // Both ids must be in range; pid runs from 1 up to the part count of the chosen type, so
        // pid 0 is always rejected.
        return isInRangeCid(cid) && (0 < pid && pid <= partsNum) ? true : false;
    }

    public static int convertCidPid2Number4Cosutume(short cid, short pid)
    {
        if (isInRangeCidAndPid(ContentData.EnumItemDataType.TypeItemCostume, cid, pid) == true)
        {
            // Packs the pair into a 0-based, character-major index: with N costume parts per
            // character, cid 1 pid 1 gives 0 and cid 2 pid 3 gives N + 2.
            return ((cid - 1) * ContentData.COSTUME_PARTS_NUM) + (pid - 1);
        }

        // -1 marks a pair that failed the costume range check.
        return -1;
    }

    public static ContentData.EnumItemDataType GetItemDataType(short cid, long pid, int id_item)
    {
        // Default the type
        ContentData.EnumItemDataType typeItem = ContentData.EnumItemDataType.TypeItemNone;

        // Get the item type enumeration for goods / costumes
        if (cid == 0 && pid == 0)
        {
            // Both ids zero means an item that is not a part, chosen by id_item; any id_item other
            // than 0, 1 or 2 leaves the type as TypeItemNone.
            switch (id_item)
            {
                case 0:		// スタミナ
                    typeItem = ContentData.EnumItemDataType.TypeItemStamina;
                    break;
                case 1:		// スマイルハート
                    typeItem = ContentData.EnumItemDataType.TypeItemSmileHeart;
                    break;
                case 2:		// クリスタル
                    typeItem = ContentData.EnumItemDataType.TypeItemCrystal;
                    break;
            }
        }
        else
        {
            // Any other pair is a part, split by pid: ids below GOODS_PARTS_START are costume
            // parts and the rest are goods, even when cid is 0.
            if (pid < ContentData.GOODS_PARTS_START)
            {	// 衣装パーツ
                typeItem = ContentData.EnumItemDataType.TypeItemCostume;
            } else {			// 推しグッズ
                typeItem = ContentData.EnumItemDataType.TypeItemGoods;
            }
        }

        return typeItem;
    }

    public static bool CheckItemGet(short cid, short pid, int id_item){
        ContentData.EnumItemDataType type_item = DataUtility.GetItemDataType(cid, pid, id_item);

        // Item types without a case, such as TypeItemNone, skip every check and are treated as
        // obtainable.
        switch (type_item) {
            case ContentData.EnumItemDataType.TypeItemCostume: //衣装
                // At the limit, the costume list extension offer opens instead of the grant, and
                // false tells the caller not to proceed.
                if (DataManager.GetUserStatusData().IsItemMax(type_item, cid, pid))
                {
                    DialogUtil.OpenDialogListExtension();
                    return false;
                }
                break;
            case ContentData.EnumItemDataType.TypeItemGoods: //推しグッズ
                if (DataManager.GetUserStatusData().IsItemMax(type_item, cid, pid))
                {
                    // The true argument switches the extension offer to the goods box.
                    DialogUtil.OpenDialogListExtension(true);
                    return false;
                }
                break;
            case ContentData.EnumItemDataType.TypeItemStamina: //スタミナ
                // Counter-type items are checked with zero ids because they belong to no
                // character.
                if (DataManager.GetUserStatusData().IsItemMax(type_item, 0, 0))
                {
                    DialogUtil.OpenDefaultDialogError("確認", "スタミナがいっぱいです。", null);
                    return false;
                }
                break;
            case ContentData.EnumItemDataType.TypeItemCrystal: //ジュエル
                if (DataManager.GetUserStatusData().IsItemMax(type_item, 0, 0))
                {
                    DialogUtil.OpenDefaultDialogError("確認", "クリスタルがいっぱいです。", null);
                    return false;
                }
                break;
            case ContentData.EnumItemDataType.TypeItemSmileHeart: //スマイルハート
                if (DataManager.GetUserStatusData().IsItemMax(type_item, 0, 0))
                {
                    DialogUtil.OpenDefaultDialogError("確認", "スマイルハートがいっぱいです。", null);
                    return false;
                }
                break;
        }

        return true;
    }

}

/*
 * Turns mail and notice body text into display content: either a stack of label and image objects
 * under a parent transform, or one flat string for list rows. The body is split on the mail image
 * delimiter. Even-numbered segments are text, with item, count and challenge-class tags filled in.
 * Odd-numbered segments are image specs. CreateDetail and GetBodyString substitute tags the same
 * way, so a change to tag handling in one usually belongs in the other. The labels and images are
 * stacked by segment index: segment N sits at local y = -N under the given transform.
 */
using System;
using System.Text.RegularExpressions;
using CommonData;
using UnityEngine;

public class HomeUtility
{
    private const string PREFAB_LABEL = "Prefabs/Home/DetailLabel";
    private const string PREFAB_IMAGE = "Prefabs/Home/DetailImage";

    /// <summary>
    /// Builds one child object per segment under tran. Text segments become DetailLabel prefabs and
    /// well-formed image segments become DetailImage prefabs. When an item is given, its thumbnail
    /// is placed below them all. prefix is the image name stem that each image segment's number is
    /// appended to. A null body makes Split throw.
    /// </summary>
    public static void CreateDetail(Transform tran, string body, string prefix, BaseMasterItemData item = null, int num = 0, bool isPng = true)
    {
        // Example: a body of the form text, delimiter, spec, delimiter, text gives three segments.
        // Indices 0 and 2 are text and index 1 is an image spec. Because of this even/odd rule, a
        // body that starts with an image needs an empty leading text segment.
        string[] stringSet = body.Split(ContentData.MAIL_IMAGE_DELIMITER, StringSplitOptions.None);
        for (int cntStr = 0; cntStr < stringSet.Length; cntStr++)
        {
            if (cntStr % 2 == 0)
            {
                // Turns the two-character sequence backslash-n into a real newline, so bodies
                // written on one line can still break.
                string tmpStr = stringSet[cntStr].Replace("\\n", Environment.NewLine);

                if (item != null)
                {
                    // Every count tag becomes the number padded with a space on each side.
                    // Example: num 5 gives " 5 ".
                    tmpStr = tmpStr.Replace("\\n", Environment.NewLine).Replace(ContentData.MAIL_TAG_NUM, " " + num + " ");
                    if (tmpStr.IndexOf(ContentData.MAIL_TAG_ITEM) >= 0)
                    {
                        string itemName = string.Empty;
                        // Cid and Pid both 0: the name is followed by the count. A counter word is
                        // added only when IdItem is non-zero. Example: num 3 with a non-zero
                        // IdItem gives name, space, 3, space, counter.
                        if (item.Cid == 0 && item.Pid == 0)
                        {
                            itemName = item.Name + " " + num + ((item.IdItem == 0) ? " " : " 個");
                        }
                        else if (item.Cid > 0 && item.Pid < 10)
                        {
                            // With a character id and Pid below 10, the item name is put after
                            // that character's full name and a fixed suffix.
                            MasterCharacterData charaData = new MasterCharacterData(item.Cid);
                            if (charaData != null)
                            {
                                itemName = charaData.FullNameNoSpace + "用 ";
                            }
                            itemName += item.Name;
                        }
                        else
                        {
                            itemName += item.Name;
                        }
                        tmpStr = tmpStr.Replace(ContentData.MAIL_TAG_ITEM, itemName);
                    }
                }
                // Challenge-class tags are replaced last, so they are also resolved if they appear
                // in the substituted item name.
                tmpStr = HomeUtility.ChangeChallengeClassName(tmpStr);
                // cntStr is passed on so the label is stacked at its own segment position.
                createDetailLabel(tran, tmpStr, cntStr);
            }
            else
            {
                // An image spec is three comma-separated integers: image number, width and height.
                // Any other count of parts is skipped with no object created. int.Parse throws if
                // a part is not an integer.
                string[] setNum = stringSet[cntStr].Split(new char[] { ',' });
                if (setNum.Length == 3)
                {
                    // The image number is padded to two digits. Example: prefix "Bnr" with spec
                    // "3,200,100" loads "Bnr03" at 200 by 100.
                    createDetailImage(tran, prefix + int.Parse(setNum[0]).ToString("00"), int.Parse(setNum[1]), int.Parse(setNum[2]), cntStr, isPng);
                }
            }
        }

        if (item != null)
        {
            GameObject parentObj = new GameObject();
            parentObj.transform.parent = tran;
            parentObj.transform.localScale = Vector3.one;
            // The thumbnail goes one step below the last segment's slot. Example: with three
            // segments (y 0, -1, -2) it sits at y = -4.
            parentObj.transform.localPosition = new Vector3(0f, -1f * (stringSet.Length + 1f), 0f);
            Transform itemThumbTran = ItemUtility.CreateThumbnail(parentObj.transform, item);
            itemThumbTran.localPosition = new Vector3(80f, 0f, 0f);
        }
    }

    /// <summary>
    /// Returns the even-numbered (text) segments joined into one string. Image specs are dropped.
    /// Tag substitution and the replacement of backslash-n with a space are done only when an item
    /// is given. Without an item, only challenge-class tags are replaced.
    /// </summary>
    public static string GetBodyString(string body, BaseMasterItemData item = null, int num = 0)
    {
        string[] stringSet = body.Split(ContentData.MAIL_IMAGE_DELIMITER, StringSplitOptions.None);
        string retStr = string.Empty;
        for (int cntStr = 0; cntStr < stringSet.Length; cntStr++)
        {
            if (cntStr % 2 == 0)
            {
                string tmpStr = stringSet[cntStr];
                if (item != null)
                {
                    tmpStr = tmpStr.Replace("\\n", " ").Replace(ContentData.MAIL_TAG_NUM, " " + num + " ");
                    if (tmpStr.IndexOf(ContentData.MAIL_TAG_ITEM) >= 0)
                    {
                        string itemName = string.Empty;
                        if (item.Cid == 0 && item.Pid == 0)
                        {
                            itemName = item.Name + " " + num + ((item.IdItem == 0) ? " " : " 個");
                        }
                        else if (item.Cid > 0 && item.Pid < 10)
                        {
                            MasterCharacterData charaData = new MasterCharacterData(item.Cid);
                            if (charaData != null)
                            {
                                itemName = charaData.FullNameNoSpace + "用 ";
                            }
                            itemName += item.Name;
                        }
                        else
                        {
                            itemName += item.Name;
                        }
                        tmpStr = tmpStr.Replace(ContentData.MAIL_TAG_ITEM, itemName);
                    }
                }
                tmpStr = HomeUtility.ChangeChallengeClassName(tmpStr);
                retStr += tmpStr;
            }
        }
        return retStr;
    }

    private static void createDetailLabel(Transform tran, string text, int index)
    {
        GameObject labelobj = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_LABEL)) as GameObject;
        labelobj.transform.parent = tran;
        labelobj.transform.localScale = Vector3.one;
        // The offset is the segment index in local units. Any real spacing must come from a table
        // or layout component on the parent.
        labelobj.transform.localPosition = Vector3.zero - new Vector3(0f, index, 0f);
        DetailLabel label = labelobj.transform.GetComponent<DetailLabel>();
        label.SetData(text);
    }

    private static void createDetailImage(Transform tran, string tex, int width, int height, int index, bool isPng)
    {
        GameObject imageobj = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_IMAGE)) as GameObject;
        imageobj.transform.parent = tran;
        imageobj.transform.localScale = Vector3.one;
        imageobj.transform.localPosition = Vector3.zero - new Vector3(0f, index, 0f);
        DetailImage image = imageobj.transform.GetComponent<DetailImage>();
        image.SetData(tex, width, height, isPng);
    }
    //---------------------------------------------
    /// <summary>
    /// チャレンジクラス名変換処理
    /// </summary>
    /// <returns>変換後の文字列</returns>
    private static string ChangeChallengeClassName(string argStr)
    {
        // Every match of the challenge-class pattern is resolved to a class name from
        // MasterWeeklyChallengeClassData.
        MatchCollection returnValues = Regex.Matches(argStr, ContentData.MAIL_TAG_CHALLENGECLASS);

        foreach (Match achive in returnValues)
        {
            // Dollar signs are stripped so that only the text around the underscore is left to
            // parse.
            string tag = achive.Value.Replace("$", string.Empty);

            int tagIndex = tag.IndexOf("_");
            // Matches with no underscore are left in the string unchanged.
            if (tagIndex < 0)
            {
                continue;
            }
            // Everything after the first underscore is the class id. Example: stripped text "A_12"
            // gives "12", which parses to 12. Text that does not parse leaves cid at 0.
            string val = tag.Remove(0, tagIndex + 1);
            int cid = 0;

            // チャレンジクラスIDを取得
            int.TryParse(val, out cid);

            MasterWeeklyChallengeClassData challengeClass = new MasterWeeklyChallengeClassData(cid);

            // Replace swaps every copy of this match's text, so repeated identical tags are all
            // handled on the first pass.
            argStr = argStr.Replace(achive.Value, challengeClass.ClassName);
        }

        return argStr;
    }
}

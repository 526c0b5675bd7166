/*
 * Sets one character's ranking-select frame sprite and puts the optional click handler on it,
 * replacing any earlier handlers.
 */
using UnityEngine;
using CommonData;

public class RankingSelectCharacter : MonoBehaviour
{
    public void SetData(int chara, EventDelegate iconclick = null)
    {
        UISprite sprChara = transform.FindChild("SprChara").GetComponent<UISprite>();
        CustomButton btnChara = transform.FindChild("SprChara").GetComponent<CustomButton>();

        sprChara.spriteName = DataManager.GetUserCharacterData().GetValue(chara).MasterCharactor.RankingSelectFrameImage;
        btnChara.onClick.Clear();
        if (iconclick != null)
        {
            btnChara.onClick.Add(iconclick);
        }
    }
}

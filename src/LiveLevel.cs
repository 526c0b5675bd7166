/*
 * Sets up one level button for a music: its icon, its stamina cost and its click handler. It also
 * shows whether the level is locked and, where a user record exists, its top rank.
 */
using UnityEngine;

public class LiveLevel : MonoBehaviour {
    private int _intLevel;

    public int _IntLevel { get { return _intLevel; } }

    public void SetData(int mid, short level, EventDelegate iconclick = null) {

        UISprite sprIcon = transform.FindChild("SprIcon").GetComponent<UISprite>();
        UILabel lblStamina = transform.FindChild("LblStamina").GetComponent<UILabel>();
        CustomButton custIcon = transform.FindChild("SprIcon").GetComponent<CustomButton>();

        MasterMusicData music = new MasterMusicData(mid, level);

        sprIcon.spriteName = music.LevelIcon;
        lblStamina.text = music.UseStamina.ToString();

        // Old listeners are cleared so that reused buttons never fire twice.
        custIcon.onClick.Clear();
        if (iconclick != null) {
            custIcon.onClick.Add(iconclick);
        }

        _intLevel = level;
    }

    public void SetEnable(int mid) {
        UserMusicStatusData userMusic = DataManager.GetUserMusicStatusData().GetMusicData(mid, (short)_intLevel);
        Transform tranRank = transform.FindChild("SprRank");
        // Level 5 is locked according to the event data, and the other levels are locked when the
        // user has no record for that Mid and level. A rank sprite appears only when a record
        // exists.
        if ((short)_intLevel != 5) {
            transform.FindChild("SprNotOpen").gameObject.SetActive(userMusic == null);
        } else {
            transform.FindChild("SprNotOpen").gameObject.SetActive(!DataManager.GetUserEventData().EnableEventMusic(mid));
        }

        tranRank.gameObject.SetActive(userMusic != null);
        if (userMusic != null) {
        tranRank.GetComponent<UISprite>().spriteName = userMusic.TopRankImage;
        }
    }
}

/*
 * Sets up one side-story character icon from the character's master data; when visible is false
 * the icon is dimmed to half brightness and gets no click handler.
 */
using UnityEngine;

public class SideStoryIcon : MonoBehaviour {
    private int _intIndex;

    public int IntIndex{get{return _intIndex;}}

    public void SetData(int chara, bool visible, EventDelegate iconclick = null) { 
        //キャラの情報取得
		MasterCharacterData masterChara = new MasterCharacterData((short)chara);
		if(masterChara == null)
            return;
        //キャラ
		UISprite sprIcon = transform.FindChild("SprIcon").GetComponent<UISprite>();
		CustomButton button = transform.FindChild("SprIcon").GetComponent<CustomButton>();
        sprIcon.spriteName = masterChara.SideStoryImage;
        button.onClick.Clear();
        Color color = new Color(1.0f,1.0f,1.0f,1.0f);
        if(visible) {
            if(iconclick != null)
		        button.onClick.Add(iconclick);
        }
        else {
            color = new Color(0.5f,0.5f,0.5f,1.0f);
        }
        sprIcon.color = color;
        // The stored index is the character id passed in.
        _intIndex = chara;
    }
}

/*
 * Fills one crystal choice entry from a GATYA_SELECT record: the cost label, a caption sprite and
 * the button skin are all named from the record, and the button's click handlers are replaced
 * rather than added to.
 */
using UnityEngine;

public class ShopSelectCrystal : MonoBehaviour {
    private ContentData.GATYA_SELECT _customSelect;

    public ContentData.GATYA_SELECT CustomSelect{get{return _customSelect;}}
    public void SetData(ContentData.GATYA_SELECT select, EventDelegate iconclick) {
        UILabel lblCrystal = transform.FindChild("LblCrystal").GetComponent<UILabel>();
        UISprite sprSecond = transform.FindChild("SprSecond").GetComponent<UISprite>();
        CustomButton button = transform.FindChild("SprBack").GetComponent<CustomButton>();
        
        string strFix = "Select" + select.USE_TYPE;
        
        //設定
        lblCrystal.text = select.USE_NUM.ToString("#,0");
        sprSecond.spriteName = "SelectText_" + select.SHOW_SPR_NAME;
        button.SetSpriteName(strFix);
        button.onClick.Clear();
        if (iconclick != null)
            button.onClick.Add(iconclick);
        _customSelect = select;
    }
}

/*
 * Fills one option-menu row: sets the title and replaces the tap handler, and lets the caller
 * change the tap sound.
 */
using UnityEngine;
public class OptionMenu : MonoBehaviour {

    public void SetData(string title, EventDelegate iconclick = null) {

        var lblTitle    = transform.FindChild("LblTitle").GetComponent<UILabel>();
        var customChapter     = transform.FindChild("SprBack").GetComponent<CustomButton>();

        lblTitle.text = title;

        // Clearing first means calling SetData again replaces the handler instead of adding to it;
        // a null handler leaves the row with none.
        customChapter.onClick.Clear();
        if (iconclick != null) {
            customChapter.onClick.Add(iconclick);
        }
    }

    //SEの変更
    public void setSe(CustomButton.SEType type) {
        var customChapter = transform.FindChild("SprBack").GetComponent<CustomButton>();
        customChapter.SetSeType(type);
    }
}

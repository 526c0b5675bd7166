/*
 * Shows one profile row; rows whose body is empty are laid out as notes, and UpdateData later
 * rewrites only the body text.
 */
using UnityEngine;
public class ProfileList : MonoBehaviour {

    public void SetData(string title, string body) {

        var lblTitle        = transform.FindChild("LblTitle").GetComponent<UILabel>();
        var lblDesc       = transform.FindChild("LblDesc").GetComponent<UILabel>();
        var back        = transform.FindChild("SprBack").gameObject; 

        // Note layout: the title text moves to the description label and the background is hidden;
        // a normal row shows the title with its background.
        if (string.Empty.Equals(body)) {
            lblTitle.text = string.Empty;
            lblDesc.text = title;
            back.SetActive(false);
        } else {
            lblTitle.text = title; 
            lblDesc.text = string.Empty;
            back.SetActive(true);
        }

        UpdateData(body);
    }

    public void UpdateData(string body) {
        var lblBody   = transform.FindChild("LblBody").GetComponent<UILabel>();
        lblBody.text = body;
    }
}

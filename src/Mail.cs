/*
 * Fills one mail or notice row with its title, date, short body text, genre and status sprites,
 * and a detail button. Both typed overloads forward to the string-based SetData, which finds the
 * child widgets by name. Each keeps its source object for later lookups.
 */
using UnityEngine;

public class Mail : MonoBehaviour
{
    private UserMailData _customMail;
    private UserInfoData _customInfo;

    public UserMailData _CustomMail
    {
        get { return _customMail; }
    }
    public UserInfoData _CustomInfo
    {
        get { return _customInfo; }
    }

    public void SetData(UserMailData mail, EventDelegate iconclick)
    {
        // Mail rows pass no item, so GetBodyString replaces only challenge-class tags and leaves
        // item and count tags and backslash-n as written.
        SetData(
            mail.MasterMail.MailTitle,
            mail.DeliveryTerm,
            mail.MasterMail.MailBody,
            mail.StatusImage,
            mail.MasterMail.GenreImage,
            mail.ButtonImage,
            iconclick);
        // The source is stored only after the widgets are filled, so an exception while filling
        // leaves the previous value in place.
        _customMail = mail;
    }
    public void SetData(UserInfoData info, EventDelegate iconclick)
    {
        SetData(
            info.Title,
            info.DeliveryTerm,
            info.Body,
            info.StatusImage,
            info.GenreImage,
            info.ButtonImage,
            iconclick,
            info.GetItemBase(),
            info.Num);
        _customInfo = info;
    }

    /// <summary>
    /// Expects child objects named LblTitle, LblDate, LblDesc, SprGenre, SprStatus and SprDetail. A
    /// missing child makes FindChild return null and the next call throw.
    /// </summary>
    public void SetData(string title, string date, string body, string statusimage, string genreImage, string buttonImage, EventDelegate iconclick, BaseMasterItemData item = null, int num = 0)
    {
        UILabel lblTitle = transform.FindChild("LblTitle").GetComponent<UILabel>();
        UILabel lblDate = transform.FindChild("LblDate").GetComponent<UILabel>();
        UILabel lblDesc = transform.FindChild("LblDesc").GetComponent<UILabel>();
        UISprite sprGenre = transform.FindChild("SprGenre").GetComponent<UISprite>();
        UISprite sprStatus = transform.FindChild("SprStatus").GetComponent<UISprite>();
        CustomButton btnDetail = transform.FindChild("SprDetail").GetComponent<CustomButton>();

        lblTitle.text = title;
        lblDate.text = date;

        lblDesc.text = HomeUtility.GetBodyString(body,item,num);

        sprStatus.spriteName = statusimage;
        sprGenre.spriteName = genreImage;
        btnDetail.SetSpriteName(buttonImage);
        // Handlers are cleared first so a reused row does not fire the click handlers of earlier
        // data.
        btnDetail.onClick.Clear();
        if (iconclick != null)
        {
            btnDetail.onClick.Add(iconclick);
        }
    }
}

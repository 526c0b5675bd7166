/*
 * Shows a ranking's date range with a status sprite. The status depends on whether a character is
 * set and on the entry and event periods. Update scrolls the date label left by its own width over
 * a fixed number of frames and then snaps it back, over and over. SetData gives Update the label
 * and its width.
 */
using UnityEngine;
using CommonData;

public class RankingDate : MonoBehaviour
{
    /// <summary>
    /// Both counts are in frames, so the real timing depends on frame rate. One full cycle is 60 +
    /// 300 = 360 frames.
    /// </summary>
    private const int WAIT_FRAME = 60;
    private const int MOVE_FRAME = 300;

    public enum STATUS_TYPE
    {
        ENTRY,
        NOENTRY,
        JOIN,
        RESULT,
        READY
    }

    private Transform _tranDate;
    private int _intWidth;
    private int _intIndex;
    /// <summary>
    /// Indexed by the STATUS_TYPE value, so the order here must match the enum. NOENTRY maps to
    /// "StatusEnd".
    /// </summary>
    private string[] _STATUSIMAGE =
    {
        "StatusEntry",
        "StatusEnd",
        "StatusJoin",
        "StatusResult",
        "StatusReady"

    };

    void Update()
    {
        // Nothing happens until SetData has given a label to move.
        if (_tranDate == null)
        {
            return;
        }
        _intIndex++;
        if (_intIndex < WAIT_FRAME)
        {
            return;
        }
        if (_intIndex < (WAIT_FRAME + MOVE_FRAME))
        {
            // Moves in a straight line. Example: width 400 and _intIndex 210 give (210-60)/300 =
            // 0.5, so x = -200.
            _tranDate.localPosition = new Vector3(-(_intWidth * ((_intIndex - WAIT_FRAME) / (float)MOVE_FRAME)), 0f, 0f);
        }
        else
        {
            _intIndex = 0;
            _tranDate.localPosition = new Vector3(0f, 0f, 0f);
        }
    }


    public void SetData(UserRankingData ranking, bool isJoin, bool isReset)
    {
        UILabel lblDate = base.transform.FindChild("PnlDate/LblDate").GetComponent<UILabel>();
        UISprite sprStatus = transform.FindChild("SprStatus").GetComponent<UISprite>();
        _tranDate = lblDate.transform;
        // The width is read on every call, so the scroll distance follows the current text width.
        _intWidth = lblDate.width;
        if (isReset)
        {
            _intIndex = 0;
            _tranDate.localPosition = new Vector3(0f, 0f, 0f);
        }
        if (ranking == null)
        {
            lblDate.text = string.Empty;
            // A null ranking clears the text and shows the ready sprite.
            sprStatus.spriteName = _STATUSIMAGE[(int)STATUS_TYPE.READY];
        }
        else
        {
            STATUS_TYPE tmpStatusType = STATUS_TYPE.NOENTRY;
            long tmpStartDate = ranking.EntryStartDate;
            long tmpEndDate = ranking.EntryEndDate;

            // Cid 0 goes through the period checks in order: not yet started, then entry open,
            // then event running, then a fallback. The first one that matches wins. Only the
            // event-running case uses the event dates.
            if (ranking.Cid == 0)
            {
                if (ranking.IsNotEntryStart())
                {
                    tmpStatusType = STATUS_TYPE.READY;
                }
                else if (ranking.IsExistEntry())
                {
                    tmpStatusType = STATUS_TYPE.ENTRY;
                }
                else if (ranking.IsExistEvent())
                {
                    tmpStatusType = STATUS_TYPE.JOIN;
                    tmpStartDate = ranking.EventStartDate;
                    tmpEndDate = ranking.EventEndDate;
                }
                else
                {
                    tmpStatusType = STATUS_TYPE.NOENTRY;
                    tmpStartDate = ranking.EntryStartDate;
                    tmpEndDate = ranking.EntryEndDate;
                }
            }

            else
            {
                // A non-zero Cid always shows the result status with the event period.
                tmpStartDate = ranking.EventStartDate;
                tmpEndDate = ranking.EventEndDate;
                tmpStatusType = STATUS_TYPE.RESULT;
            }
            // The start date is formatted with the year and the end date without it.
            lblDate.text = DateUtility.GetStringTimeFromLong(tmpStartDate, DateUtility.DATE_FORMAT_TYPE.J_YMDHM_CORON) + " ～ " + DateUtility.GetStringTimeFromLong(tmpEndDate, DateUtility.DATE_FORMAT_TYPE.J_MDHM_CORON);
            sprStatus.spriteName = _STATUSIMAGE[(int)tmpStatusType];
        }
    }
}

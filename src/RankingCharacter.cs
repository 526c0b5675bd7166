/*
 * Shows one ranking slot: a character frame, a rank badge and a comma-grouped score, with an
 * optional click handler. When there is no ranking data for the slot, the slot index is used as
 * the character id, with no rank and a score of zero.
 */
using UnityEngine;
using CommonData;

public class RankingCharacter : MonoBehaviour
{
    public void SetScoreData(int idx, EventDelegate iconclick = null)
    {
        UserRankingData ranking = DataManager.GetUserRankingData().GetRanking(idx);
        if (ranking == null)
        {
            // With no entry, idx is passed as the character id, so callers must give indices that
            // are valid character ids.
            setData(idx, 0, 0L, iconclick);
        }
        else
        {
            setData(ranking.Cid, ranking.RankOrder, ranking.Score, iconclick);
        }
    }

    private void setData(int chara, int rank, long score, EventDelegate iconclick)
    {
        UILabel lblScore = transform.FindChild("LblScore").GetComponent<UILabel>();
        UISprite sprRank = transform.FindChild("SprRank").GetComponent<UISprite>();
        UISprite sprChara = transform.FindChild("SprChara").GetComponent<UISprite>();
        CustomButton btnChara = transform.FindChild("SprChara").GetComponent<CustomButton>();

        // The format "#,0" groups thousands and keeps a lone zero. Example: 1234567 gives
        // "1,234,567" and 0 gives "0".
        string scoreTxt = score.ToString("#,0");
        string rankSpr = string.Empty;

        // Ranks of 0 or less leave the sprite name empty, so no badge is shown.
        if (rank > 0)
        {
            rankSpr = "RankingRank" + rank;
        }

        lblScore.text = scoreTxt;
        sprRank.spriteName = rankSpr;
        // GetValue is expected to return data for this character id. Otherwise the member access
        // throws.
        sprChara.spriteName = DataManager.GetUserCharacterData().GetValue(chara).MasterCharactor.RankingResultFrameImage;
        btnChara.onClick.Clear();
        if (iconclick != null)
        {
            btnChara.onClick.Add(iconclick);
        }
    }
}

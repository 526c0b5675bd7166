/*
 * Declares enums shared across the game: tween play settings, preference key names for WrapPPrefs,
 * and label categories placed in the UnityEngine namespace. WrapPPrefs builds each storage key
 * from an enum's type name and member name, such as "EnumSetting.BGM". Renaming a type or member
 * in PlayerPrefsWrapper therefore points at a different saved entry.
 */
using UnityEngine;
using PlayerPrefsWrapper;

namespace AnimationOrTween
{
    // Whether the animation will be played forwards, backwards, or using the toggle state
    public enum Direction { Reverse = -1, Toggle, Forward }

    // Whether the collider will be disabled after the tween finishes its operation
    public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable, DisableAfterForward }

    /// <summary>
    /// DoNothing is pinned to 0, and EnableThenPlay follows as 1.
    /// </summary>
    public enum EnableCondition { DoNothing = 0, EnableThenPlay }

    /// <summary>
    /// Members take implicit values from 0 (OnClick) to 13 (OnSelectFalse). Inserting a member
    /// mid-list shifts every later value, so anything that keeps a trigger as a number would read a
    /// different member.
    /// </summary>
    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    };
}

namespace PlayerPrefsWrapper
{
    /// <summary>
    /// The key is the type name plus the member name, so "EnumApiCookie.COOKIE" and
    /// "EnumCryptography.CRYPT" are distinct entries even though both are the first member of their
    /// enum.
    /// </summary>
    public enum EnumApiCookie
    {
        COOKIE,
        JSESSION,
        UNIQUE,
        IV,
    }

    public enum EnumCryptography
    {
        CRYPT,
        NOPURCHASE,
    }

    public enum EnumImageUpload
    {
        THUMBNAIL,
        IMAGE,
    }

    public enum EnumSetting
    {
        BGM,
        SE,
        VOICE,
        MODELING,
        TIMING,
    }

    public enum EnumShop
    {
        AGE_VERIFICATION,
    }

    public enum EnumStory
    {
        STORY,
        CHAPTER,
        POINT,
    }

    public enum EnumTitle
    {
        USERNO,
    }

    /// <summary>
    /// TutorialUtility keeps one flag per member. TutorialFlgUpdate covers LIVE, COSTUME, GOODS,
    /// SHOP and HOME, but not METHOD.
    /// </summary>
    public enum EnumTutorial
    {
        LIVE,       // ライブ説明
        COSTUME,    // 衣装説明
        GOODS,      // グッズ説明
        SHOP,       // ショップ説明
        HOME,       // ホーム画面説明
        METHOD      // 操作説明
    }

    /// <summary>
    /// Three keys per slot (COSTUME, then GOODS 1 to 6) plus RANK, 22 in all. TutorialFlgUpdate
    /// deletes every one of them.
    /// </summary>
    public enum EnumTutorialScore
    {
        COSTUME_CID,
        COSTUME_PID,
        COSTUME_ID,

        GOODS_CID_1,
        GOODS_PID_1,
        GOODS_ID_1,

        GOODS_CID_2,
        GOODS_PID_2,
        GOODS_ID_2,

        GOODS_CID_3,
        GOODS_PID_3,
        GOODS_ID_3,

        GOODS_CID_4,
        GOODS_PID_4,
        GOODS_ID_4,

        GOODS_CID_5,
        GOODS_PID_5,
        GOODS_ID_5,

        GOODS_CID_6,
        GOODS_PID_6,
        GOODS_ID_6,

        RANK,
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Being inside the UnityEngine namespace, this is visible to any file that imports
    /// UnityEngine. Values run upward from None = 0 in declaration order.
    /// </summary>
    public enum LabelType
    {
        None,
        Rank,
        Stamina,
        SmileHeart,
        Crystal,
        MenuList,
        PageTitle,
        PopupTitle,
        PopupBody,
        PopupCrystal,
        PopupButton,
        InfoTitle,
        InfoBody,
        StageName,         //　ステージ名
        CostStamina,       //　必要スタミナ
        MusicName,         //　楽曲名
        EntryName,         //　出演者名
        SupportUserName,   //　助演者名
        StorySerif,        //　ストーリーセリフテキスト
        ResultScore,
        ResultHighScore,
        ResultTiming,
        ResultTimingNum,
        Footnote,
        IngameScore,
        CollectionTotal,   // 収集：合計人数
        CollectionChara,   // 収集：出演者
        ChapterNumber,
        ChapterTitle,
        MailIndex,
        MailTitle,
        MailBody,
        StoryCharaName,
        PopupNotes,
        PopupStamina,
        InfoList,
        SupportCostStamina, //助演者選択必要スタミナ
        SupportList,
        ResultComboNum,
        ResultSmileHeart,
        StaminaRecoveryTime,
        BuyCrystalCount,
        BuyCrystalCost,
        ListCountText,
        CollectionItemName, //アイテム名
        ListDescription, //リスト説明文
        ItemStatus,
        GoodsStatus,
        GradeUpItemName,
        OptionText,
        ProfileTitle, //個別ゲーム設定タイトル
        ProfileBody, //個別ゲーム設定本文
        UserName,             // プレイヤー名
        AttributeName,      //属性名
        TotalTitle,

        RankingScore,   //ランキング情報を得たときの、集計スコア
        RankingTerm,

        LiveStamina,    //ライブ画面表示スタミナ

        LoginBonusNum,   
        MusicTitle,
        Songwriting,
        RankupRank,
        RankupStamina,

        DownloadTipsLabel,
        CodeInput,
        DownloadTitle,
        DownloadBody,

        LoadingPer,

        TutorialPopupTitle,
        TutorialPopupBody,

        AppVersion,
        CodeOutput,
        BuyCrystalCharge,
    };
}

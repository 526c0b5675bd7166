/*
 * Extends the UI label with a catalog of named text styles. Initialization takes a LabelType,
 * stores it in m_enumLabelType, resets horizontal spacing, then sets font size, style and color,
 * plus effect distance and color for outlined or shadowed types. Awake loads a font from Resources
 * and applies the preset for the serialized type, but only when BuildInfo.IsEnableDebugFunction is
 * true, and then hands off to the base Awake. Any property a case does not touch keeps the value
 * the label already had, so the final look depends on both the type and the label's earlier state.
 */
using UnityEngine;

public class LabelExtension : UILabel
{
	//ラベルタイプ
	//設定時にInitializationメソッドを呼ぶこと
	public LabelType m_enumLabelType;
	
	//初期化
	protected override void Awake()
	{
		// When the flag is false, neither the font load nor the preset runs here, so the label
		// keeps its serialized font and style values.
		if (BuildInfo.IsEnableDebugFunction)
		{
			// The as cast leaves ambigiousFont null instead of throwing if the resource is missing
			// or is not a Font.
			ambigiousFont = Resources.Load ("Font/mplus-2c-medium") as Font;
			// Passes the field back in, so Initialization rewrites m_enumLabelType with the same
			// value and applies its preset.
			Initialization(m_enumLabelType);
		}
		
		// Called after the font and preset are assigned, so the base initialization runs with the
		// new values already in place.
		base.Awake ();
	}

	//フォント情報の初期化
    public void Initialization(LabelType type)
    {
		//m_enumLabelTypeの上書き
        m_enumLabelType = type;
        // Only spacingX is reset on every call, and Songwriting and RankupRank then set it
        // negative. spacingY, overflowMethod, maxLineCount, effectDistance and effectColor have no
        // reset, so a case that skips them inherits values from the inspector or an earlier call.
        spacingX = 0;

        // Each case sets fontSize, fontStyle, color and effectStyle, and only outlined or shadowed
        // cases also set effectDistance and effectColor. A LabelType with no case changes nothing
        // beyond the stored type and spacingX.
        switch (type)
        {

            //type指定なし
			case LabelType.None:
				// None sets the four main properties to neutral values but, like the other cases,
				// leaves effect distance and color as they were.
				fontSize = 0;
				fontStyle = FontStyle.Normal;
				effectStyle = Effect.None;
				color = Color.white;
				break;

			//ランキングページのランク数字
			case LabelType.Rank:
				// Rank uses a 3,3 outline offset, thicker than the 2,2 that most outlined cases
				// use.
				fontSize = 40;
				fontStyle = FontStyle.Normal;
				color = Color.white;
				effectStyle = Effect.Outline;
				effectDistance = new Vector2 (3, 3);
				// The fourth argument is alpha, so this outline is black at half opacity rather
				// than solid.
				effectColor = new Color (0 , 0, 0, 0.5f);
				break;

			//ライブ結果画面の消費スタミナ
			case LabelType.Stamina:
				fontSize = 24;
				fontStyle = FontStyle.Normal;
                // Color takes 0 to 1 floats, so byte-style values are divided by 255: 130/255 ≈
                // 0.51, 80/255 ≈ 0.31, 190/255 ≈ 0.75. The three-argument form leaves alpha at 1.
                color = new Color(130.0f / 255.0f, 80.0f / 255.0f, 190.0f / 255.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
				break;

			//ライブ結果画面の獲得スマイルハート
			case LabelType.SmileHeart:
				fontSize = 24;
				fontStyle = FontStyle.Normal;
				color = Color.white;
				effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                // 80/255 ≈ 0.31 for red and 160/255 ≈ 0.63 for green and blue; PopupCrystal,
                // BuyCrystalCount and ProfileBody reuse the same outline value.
                effectColor = new Color(80.0f / 255.0f, 160.0f / 255.0f, 160.0f / 255.0f);
				break;

			//コレクションページのメニューリスト
			case LabelType.MenuList:
				fontSize = 40;
				fontStyle = FontStyle.Normal;
		
                // 39/255 ≈ 0.153, 186/255 ≈ 0.729, 200/255 ≈ 0.784; this same color recurs as text
                // or outline in many cases below.
                color = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
				break;

			//ポップアップのタイトル
			case LabelType.PopupTitle:
				fontSize = 38;
				fontStyle = FontStyle.Normal;
				// Written as int / 255f, which is float division. If both operands were int, 39 /
				// 255 would be integer division and yield 0 for every channel below 255.
				color = new Color (39 / 255f, 186 / 255f, 200 / 255f);
				// With Effect.None, any earlier effectDistance and effectColor are left untouched
				// on the label.
				effectStyle = Effect.None;
				break;

			//ポップアップのボディ文
			case LabelType.PopupBody:
				fontSize = 28;
				fontStyle = FontStyle.Normal;
				// 137/255 ≈ 0.54 on every channel gives a mid gray; PopupNotes and DownloadBody
				// use the same value.
				color = new Color(137.0f / 255.0f, 137.0f / 255.0f, 137.0f / 255.0f);
                effectStyle = Effect.None;
				break;

			//ポップアップの注釈
			case LabelType.PopupNotes:
				fontSize = 24;
				fontStyle = FontStyle.Normal;
                color = new Color(137.0f / 255.0f, 137.0f / 255.0f, 137.0f / 255.0f);
                effectStyle = Effect.None;
				break;

			//ポップアップのスタミナ数
			case LabelType.PopupStamina:
				fontSize = 50;
				fontStyle = FontStyle.Normal;
				// 143/255 ≈ 0.56, 82/255 ≈ 0.32, 204/255 = 0.8, computed in float because of the
				// 255f divisor.
				color = new Color (143 / 255f, 82 / 255f, 204 / 255f);
				effectStyle = Effect.None;
				break;

			//ポップアップのクリスタル数
			case LabelType.PopupCrystal:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
                // All channels at 1.0 give the same white as the Color.white used by other cases.
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(80.0f / 255.0f, 160.0f / 255.0f, 160.0f / 255.0f);
				break;

			//インフォのタイトル
			case LabelType.InfoTitle:
				fontSize = 32;
				fontStyle = FontStyle.Normal;
				color = Color.white;
				effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
				break;

			//インフォのボディ文
			case LabelType.InfoBody:
				fontSize = 24;
				fontStyle = FontStyle.Normal;
                color = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
                effectStyle = Effect.None;
				break;
			
			//汎用リスト
			case LabelType.InfoList:
				fontSize = 24;
				fontStyle = FontStyle.Normal;
                // 255.0f / 255.0f is exactly 1, so this is plain white.
                color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
				effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                // 41, 190 and 204 over 255 are close to, but not equal to, the 39, 186, 200 color
                // used elsewhere.
                effectColor = new Color(41.0f / 255.0f, 190.0f / 255.0f, 204.0f / 255.0f);
				break;

			//サポート外し画面のスタミナ消費数
			case LabelType.CostStamina:
				fontSize = 34;
				fontStyle = FontStyle.Normal;
                // 128/255 ≈ 0.50 on all channels; SupportCostStamina, SupportList and CodeInput
                // share this gray.
                color = new Color(128.0f / 255.0f, 128.0f / 255.0f, 128.0f / 255.0f);
				effectStyle = Effect.None;
				break;
			
			//アシスト詳細画面のスタミナ消費数
			case LabelType.SupportCostStamina:
				fontSize = 24;
				fontStyle = FontStyle.Normal;
                color = new Color(128.0f / 255.0f, 128.0f / 255.0f, 128.0f / 255.0f);
				effectStyle = Effect.None;
				break;

			//サポートリスト
			case LabelType.SupportList:
				fontSize = 26;
				fontStyle = FontStyle.Normal;
                color = new Color(128.0f / 255.0f, 128.0f / 255.0f, 128.0f / 255.0f);
				effectStyle = Effect.None;
				break;

			//サポート外し画面のユーザー名
			case LabelType.SupportUserName:
				fontSize = 18;
				fontStyle = FontStyle.Normal;
                color = new Color(50.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f);
                effectStyle = Effect.Outline;
				// 1,1 is the thinnest outline offset in the catalog, also used by MailIndex,
				// MailTitle, ProfileTitle, RankingScore and BuyCrystalCharge.
				effectDistance = new Vector2 (1, 1);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
				break;

			//リザルト画面のハイスコア表記
			case LabelType.ResultScore:
				// 70 is the second-largest size here; only RankupRank at 80 is bigger.
				fontSize = 70;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                // 1.0, 100/255 ≈ 0.39, 178/255 ≈ 0.70; IngameScore, ResultSmileHeart, ItemStatus
                // and GoodsStatus use the same outline color.
                effectColor = new Color(1.0f, 100.0f / 255.0f, 178.0f / 255.0f);
				break;

			//リザルト画面のパーフェクト達成時ハイスコア表記
			case LabelType.ResultHighScore:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
				// Blue is 100/255 here, not 178/255 as in ResultScore, so this outline is a
				// different shade.
				effectColor = new Color(1.0f, 100.0f / 255.0f, 100.0f / 255.0f);
				break;
			
			//リザルト画面のコンボ数
			case LabelType.ResultComboNum:
				fontSize = 62;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(178.0f / 255.0f, 100.0f / 255.0f, 1.0f);
				break;
			
			//リザルト画面のMAXCOMBO表記
			case LabelType.ResultTiming:
				fontSize = 24;
				fontStyle = FontStyle.Normal;
                // Same components as ResultComboNum's outline, used here as the text color
                // instead.
                color = new Color(178.0f / 255.0f, 100.0f / 255.0f, 1.0f);
                effectStyle = Effect.None;
				break;
			
			//リザルト画面のGreatやFinや+-0.15表記
			case LabelType.ResultTimingNum:
				fontSize = 30;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(79.0f / 255.0f, 146.0f / 255.0f, 154.0f / 255.0f);
				break;
			
			//インゲーム画面のスコア表記
			case LabelType.IngameScore:
				fontSize = 50;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(1.0f, 100.0f / 255.0f, 178.0f / 255.0f);
				break;
			
			//リザルト画面でのスマイルハート表記
			case LabelType.ResultSmileHeart:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(1.0f, 100.0f / 255.0f, 178.0f / 255.0f);
				break;

			//クリスタル数
			case LabelType.Crystal:
				fontSize = 29;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                // Shadow rather than Outline; Crystal, MusicName and StorySerif are the only cases
                // that use it, each with a 2,2 distance.
                effectStyle = Effect.Shadow;
				effectDistance = new Vector2 (2, 2);
                effectColor = new Color(0.0f, 0.0f, 0.0f);
				break;

			//ポップアップのボタン
			case LabelType.PopupButton:
				fontSize = 32;
				fontStyle = FontStyle.Normal;
				// 255 / 255f evaluates to 1 in float, so this is white.
				color = new Color (255 / 255f, 255 / 255f, 255 / 255f);
				effectStyle = Effect.None;
				break;

			//ステージ画面のステージ名
			case LabelType.StageName:
				fontSize = 32;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.None;
				break;

			//ステージ画面の楽曲名
			case LabelType.MusicName:
				fontSize = 32;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 1.0f, 1.0f);
				effectStyle = Effect.Shadow;
                effectDistance = new Vector2(2, 2);
				effectColor = new Color(0.0f, 0.0f, 0.0f);
				break;
			
			//シーン名・楽曲名
			case LabelType.EntryName:
				fontSize = 34;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 1.0f, 1.0f);
				effectStyle = Effect.None;
				break;
			
			//おはなし再生画面の字幕
			case LabelType.StorySerif:
				fontSize = 28;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Shadow;
                effectDistance = new Vector2(2, 2);
                // Alpha 0.6 keeps the black shadow partly transparent.
                effectColor = new Color(0.0f, 0.0f, 0.0f, 0.6f);
				// Only StorySerif, DownloadTipsLabel (0) and TutorialPopupBody (30) assign
				// spacingY, and it is not reset before the switch. A label moved from this type to
				// another therefore keeps the 10.
				spacingY = 10;
				break;
			
			//おはなし再生画面の注釈
			case LabelType.Footnote:
				fontSize = 22;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.None;
				break;
			
			//図鑑ページの集計数
			case LabelType.CollectionTotal:
				fontSize = 34;
				fontStyle = FontStyle.Normal;
				// 157/255 ≈ 0.62, 56/255 ≈ 0.22, with blue at 1.
				color = new Color(157.0f / 255.0f, 56.0f / 255.0f, 1.0f);
				effectStyle = Effect.None;
				break;
			
			//おはなし再生画面のキャラ名
			case LabelType.CollectionChara:
				fontSize = 42;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                // 1.0, 50/255 ≈ 0.20, 153/255 = 0.6; the same color serves as text or outline in
                // many cases, for example ChapterTitle, MailTitle and UserName.
                effectColor = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
				break;
			
			//おはなし再生画面の章数
			case LabelType.ChapterNumber:
				fontSize = 48;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 1.0f, 1.0f);
				effectStyle = Effect.Outline;
                effectDistance = new Vector2(3, 3);
                effectColor = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
                break;
			
			//おはなし再生画面の章題名
			case LabelType.ChapterTitle:
				fontSize = 34;
				fontStyle = FontStyle.Normal;
                // The colors are the reverse of CollectionChara, which uses white text with this
                // color as its outline.
                color = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
                break;
			
			//メール画面のメール番号
			case LabelType.MailIndex:
				fontSize = 28;
				fontStyle = FontStyle.Normal;
                color = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(1, 1);
				effectColor = new Color(1.0f, 1.0f, 1.0f);
				break;
			
			//メール画面の件名
			case LabelType.MailTitle:
				fontSize = 30;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 1.0f, 1.0f);
				effectStyle = Effect.Outline;
                effectDistance = new Vector2(1, 1);
                effectColor = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
				break;
			
			//メール画面の本文
			case LabelType.MailBody:
				fontSize = 24;
				fontStyle = FontStyle.Normal;
				// 123/255 ≈ 0.48, 106/255 ≈ 0.42, 98/255 ≈ 0.38; ProfileTitle and BuyCrystalCharge
				// use the same values.
				color = new Color(123 / 255f, 106 / 255f, 98 / 255f);
				effectStyle = Effect.None;
				// The only case that sets overflowMethod. Because nothing resets it, the label
				// keeps ResizeHeight if Initialization is later called with another type.
				overflowMethod = Overflow.ResizeHeight;
				break;
			
			//ストーリー再生画面の話者
			case LabelType.StoryCharaName:
				fontSize = 28;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
				effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
		
                // Blue is 200/255 here, distinct from the 153/255 and 178/255 values in other
                // outlines with full red.
                effectColor = new Color(1.0f, 100.0f / 255.0f, 200.0f / 255.0f);
				break;
			
			//スタミナ回復残り時間
			case LabelType.StaminaRecoveryTime:
				fontSize = 22;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.None;
				break;
			
			//クリスタル必要数(数字部分)
			case LabelType.BuyCrystalCount:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(3, 3);
                effectColor = new Color(80.0f / 255.0f, 160.0f / 255.0f, 160.0f / 255.0f);
                break;
			
			//クリスタル必要数(単位部分)
			case LabelType.BuyCrystalCost:
				fontSize = 42;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(3, 3);
				effectColor = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
                break;
			
			//リスト件数カウントメッセージ
			case LabelType.ListCountText:
				fontSize = 34;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.None;
				break;
			
			//図鑑画面のアイテム名
			case LabelType.CollectionItemName:
				fontSize = 30;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
				effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1f, 1f, 1f);
				break;
			
			//一覧画面のアイテム説明文
			case LabelType.ListDescription:
				fontSize = 22;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
				effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                // Black outline at 128/255 ≈ 0.50 alpha; RankupRank and RankingScore use the same
                // translucent black.
                effectColor = new Color(0.0f, 0.0f, 0.0f, 128.0f / 255.0f);
				break;
			
			//アイテム強化画面のステータス
			case LabelType.ItemStatus:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 100.0f / 255.0f, 178.0f / 255.0f);
                break;
			
			//アイテム強化画面のアイテムグッズ
			case LabelType.GoodsStatus:
				fontSize = 30;
				fontStyle = FontStyle.Normal;
				// Full red and green with blue at 150/255 ≈ 0.59.
				color = new Color(1.0f, 1.0f, 150.0f / 255.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(3, 3);
				effectColor = new Color(1.0f, 100.0f / 255.0f, 178.0f / 255.0f);
				break;
			
			//アイテム強化画面のアイテム名
			case LabelType.GradeUpItemName:
				fontSize = 38;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
				effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
				break;

            //オプション画面
            case LabelType.OptionText:
                fontSize = 34;
                fontStyle = FontStyle.Normal;
				color = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
				effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
                break;

            //プロフィール画面 プロフィールタイトル
            case LabelType.ProfileTitle:
                fontSize = 22;
                fontStyle = FontStyle.Normal;
                color = new Color(123.0f / 255.0f, 106.0f / 255.0f, 98.0f / 255.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(1, 1);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
                break;

            //プロフィール画面 プロフィールボディ文
            case LabelType.ProfileBody:
                fontSize = 30;
                fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(80.0f / 255.0f, 160.0f / 255.0f, 160.0f / 255.0f);
                break;
			//ユーザー名
            case LabelType.UserName:
                fontSize = 40;
                fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
                break;
			
			//アイテム能力名
			case LabelType.AttributeName:
				fontSize = 28;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.None;
				break;
			
			//トータル表示画面のタイトル
			case LabelType.TotalTitle:
				fontSize = 26;
				fontStyle = FontStyle.Normal;
                color = new Color(178.0f / 255.0f, 178.0f / 255.0f, 178.0f / 255.0f);
                effectStyle = Effect.None;
				break;
			
			//ライブ情報画面のランキングスコア
			case LabelType.RankingScore:
				fontSize = 26;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(1, 1);
                effectColor = new Color(0.0f, 0.0f, 0.0f, 128.0f / 255.0f);
				break;
			
			//ライブ情報画面のランキング期間
			case LabelType.RankingTerm:
				fontSize = 28;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 1.0f, 1.0f);
				effectStyle = Effect.None;
				break;

			//ライブ情報画面のライブごとのスタミナ消費
			case LabelType.LiveStamina:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
                break;
			
			//ログインボーナス獲得数
			case LabelType.LoginBonusNum:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                // 0.2 gray at 0.8 alpha; Songwriting uses the same gray but fully opaque.
                effectColor = new Color(0.2f, 0.2f, 0.2f, 0.8f);
                break;
			
			//クリア前楽曲タイトル
			case LabelType.MusicTitle:
				fontSize = 50;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
                break;
			
			//クリア前作詞・作曲
			case LabelType.Songwriting:
				fontSize = 22;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(0.2f, 0.2f, 0.2f);
                // Overrides the 0 set before the switch; the negative value draws characters
                // closer together than the default spacing.
                spacingX = -3;
                break;
			
			//ランクアップページのランク名
			case LabelType.RankupRank:
				fontSize = 80;
                // Overrides the reset to 0 made before the switch; only this case and Songwriting
                // set a nonzero spacingX.
                spacingX = -2;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 1.0f, 1.0f);
				effectStyle = Effect.Outline;
				effectDistance = new Vector2 (2, 2);
				effectColor = new Color (0, 0, 0, 128.0f / 255.0f);
				break;
			
			//ランクアップページのスタミナ数
			case LabelType.RankupStamina:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
                break;
			
			//楽曲DLページの説明
			case LabelType.DownloadTipsLabel:
				fontSize = 24;
                fontStyle = FontStyle.Normal;
                color = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
				effectStyle = Effect.None;
                // Setting 0 explicitly clears any spacingY left by an earlier StorySerif or
                // TutorialPopupBody call on the same label.
                spacingY = 0;
                break;
			
			//コード入力画面のコード数値
			case LabelType.CodeInput:
				fontSize = 48;
				fontStyle = FontStyle.Normal;
                color = new Color(128.0f / 255.0f, 128.0f / 255.0f, 128.0f / 255.0f);
                effectStyle = Effect.None;
                // The only case that sets maxLineCount, so the one-line limit remains if the label
                // is later reinitialized with a different type.
                maxLineCount = 1;
                break;
			
			//楽曲DLページの説明タイトル
			case LabelType.DownloadTitle:
				fontSize = 38;
				fontStyle = FontStyle.Normal;
				color = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
				effectStyle = Effect.None;
				break;

			//楽曲DLページの説明文
			case LabelType.DownloadBody:
				fontSize = 28;
				fontStyle = FontStyle.Normal;
				color = new Color(137.0f / 255.0f, 137.0f / 255.0f, 137.0f / 255.0f);
                effectStyle = Effect.None;
				break;
			
			//ローディング進捗バー左のパーセント数値
			case LabelType.LoadingPer:
				fontSize = 28;
				fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 50.0f / 255.0f, 153.0f / 255.0f);
                effectStyle = Effect.Outline;
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
                break;
			
			//チュートリアル説明ポップアップのタイトル文
			case LabelType.TutorialPopupTitle:
				fontSize = 50;
				fontStyle = FontStyle.Normal;
				color = new Color(39.0f / 255.0f, 186.0f / 255.0f, 200.0f / 255.0f);
                effectStyle = Effect.None;
                break;
			
			//チュートリアル説明ポップアップのボディ文
			case LabelType.TutorialPopupBody:
				fontSize = 36;
				fontStyle = FontStyle.Normal;
				color = new Color(1.0f, 100.0f / 255.0f, 150.0f / 255.0f);
				effectStyle = Effect.None;
                // 30 is the largest spacingY any case sets.
                spacingY = 30;
                break;

            //アプリバージョン
            case LabelType.AppVersion:
                fontSize = 18;
                fontStyle = FontStyle.Normal;
                color = new Color(50.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f);
                effectStyle = Effect.Outline;
                // Same size and colors as SupportUserName, but with a 2,2 outline instead of 1,1.
                effectDistance = new Vector2(2, 2);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
                break;

            //コード表示
            case LabelType.CodeOutput:
                fontSize = 48;
                fontStyle = FontStyle.Normal;
                color = new Color(1.0f, 1.0f, 1.0f);
                effectStyle = Effect.None;
                break;


            //買取クリスタル数
            case LabelType.BuyCrystalCharge:
				// 20 is the smallest size of any case except the 18 used by SupportUserName and
				// AppVersion.
				fontSize = 20;
				fontStyle = FontStyle.Normal;
				color = new Color(123.0f / 255.0f, 106.0f / 255.0f, 98.0f / 255.0f);
				effectStyle = Effect.Outline;
                effectDistance = new Vector2(1, 1);
                effectColor = new Color(1.0f, 1.0f, 1.0f);
				break;
        }
    }

}

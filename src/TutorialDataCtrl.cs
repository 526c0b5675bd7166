/*
 * Holds an ordered script of tutorial steps and hands them out one at a time through a cursor.
 * SetIngameTutorialData appends the in-live and result-screen steps, then calls
 * SetResultEndTutorialData to append the closing steps. Both methods rewind the cursor to zero.
 * Callers then read steps with GetCurrent, which only peeks, and with GetNext, which returns the
 * same step and advances; Remove moves the cursor back two places. Steps differ by which
 * TutorialData fields are filled in: some carry a message and a dialog rectangle, some only a play
 * time, a voice index or a state change.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialDataCtrl {
	/// <summary>
	/// Index of the step that both GetCurrent and GetNext will return next. It starts at 0 and is
	/// set back to 0 after each Set method appends its steps.
	/// </summary>
	private int _intNextIndex = 0;
	/// <summary>
	/// Steps in playback order. The Set methods only append, so any steps already in the list stay
	/// ahead of the new ones.
	/// </summary>
	private List<TutorialData> _lstTutorialData = new List<TutorialData>();

	/// <summary>
	/// Peeks without moving the cursor. It returns null once the cursor is at or past the end,
	/// including on an empty list before any Set method runs, where Count 0 &lt;= index 0.
	/// </summary>
	public TutorialData GetCurrent(){
		if(_lstTutorialData.Count <= _intNextIndex){
			return null;
		}
		return _lstTutorialData[_intNextIndex];
	}
	/// <summary>
	/// Returns the same step GetCurrent would, then advances the cursor. At the end it returns null
	/// and leaves the cursor unchanged, so further calls keep returning null.
	/// </summary>
	public TutorialData GetNext(){
		if(_lstTutorialData.Count <= _intNextIndex){
			return null;
		}
		// Post-increment reads the element at the old index before the cursor moves. For example,
		// at index 3 it returns entry 3 and leaves the cursor at 4.
		return _lstTutorialData[_intNextIndex++];
	}
	/// <summary>
	/// GetNext has already moved past the step it returned, so going back two lands on the step
	/// before that one. In the in-live script, after GetNext returns entry 8 the cursor is 9;
	/// Remove makes it 7, so GetNext returns entry 7 (the timed step with play time 10) and then
	/// entry 8 again.
	/// </summary>
	public void Remove(){
		_intNextIndex-=2;
	}
	/// <summary>
	/// Builds the in-live script in order. It starts with opening explanations, followed by five
	/// practice rounds, each a dialog, a timed play step and a dialog with m_blnIsBtnEnable set.
	/// Next come a change to the Play state, the special-icon dialogs, a change to Result and the
	/// result-screen dialogs. The closing steps from SetResultEndTutorialData come last.
	/// </summary>
	public void SetIngameTutorialData(){
		// One Rect is reused for every dialog. UnityEngine.Rect is a struct, so each assignment to
		// m_rectDialog stores a copy, and later edits do not reach earlier steps. Every block sets
		// all four of x, y, width and height, so no value carries over from the previous step.
		Rect rctTutorialInfo = new Rect();
		TutorialData tutorialData = null;

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "ライブでは、\nあなたは会場のファンとして\n全力でメンバーを応援しましょう。";
		rctTutorialInfo.x = 109;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 695;
		rctTutorialInfo.height = 285;
		tutorialData.m_rectDialog = rctTutorialInfo;
		// m_intFaceIndex is set to 1 on every dialog before the Result state change. The
		// result-screen dialogs leave it unset.
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "流れてくる音符を\n正確にタップすることで\n会場のテンションと\nスコアが上がります。";
		rctTutorialInfo.x = 50;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 515;
		rctTutorialInfo.height = 335;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "ここには、\nライブで獲得した\nスコアが表示されます。";
		rctTutorialInfo.x = 37;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 515;
		rctTutorialInfo.height = 285;
		tutorialData.m_rectDialog = rctTutorialInfo;
		// Only some steps set m_enumFrameType; the rest keep whatever value a new TutorialData
		// has.
		tutorialData.m_enumFrameType = TutorialFrameType.InGameScore;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "スコアに応じて\nランクアップ！";
		rctTutorialInfo.x = 0;
		rctTutorialInfo.y = 40;
		rctTutorialInfo.width = 355;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_enumFrameType = TutorialFrameType.ScoreGauge;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "うまく応援すればするほど\nライブ中のテンションがアップ！\nテンションが下がりすぎると\nライブは失敗になりますので\nご注意ください。";
		rctTutorialInfo.x = 95;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 655;
		rctTutorialInfo.height = 415;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_enumFrameType = TutorialFrameType.TensionGauge;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "それではさっそく\n実践に移りましょう。";
		rctTutorialInfo.x = 0;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 460;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		// Voice indices are stored exactly as given, and several values are used more than once:
		// 6201, 6203 and 6204 each appear on two separate steps. Steps that do not set one keep
		// the TutorialData default.
		tutorialData.m_intVoiceIndex = 6201;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		// Each message that opens with two line breaks belongs to a step that also sets
		// m_strSpriteName and m_strTrackName.
		tutorialData.m_strMsg = "\n\nまずは基本の音符アイコンから。\nボタンに重なるタイミングで\nタップしてください。";
		rctTutorialInfo.x = 105;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 665;
		rctTutorialInfo.height = 455;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_strSpriteName = "track01";
		tutorialData.m_strTrackName = "音符アイコン";
		tutorialData.m_intVoiceIndex = 6203;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		// A step with only m_fltPlayTime set has no message or rectangle. Across the five practice
		// rounds these values run 10, 20, 30, 40, 50.
		tutorialData = new TutorialData();
		tutorialData.m_fltPlayTime = 10;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "上手にできましたか？\n次は同時押しの\n練習をしてみましょう。\n";
		rctTutorialInfo.x = 50;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 535;
		rctTutorialInfo.height = 355;
		tutorialData.m_rectDialog = rctTutorialInfo;
		// m_blnIsBtnEnable is set only on the dialog directly after each timed play step.
		tutorialData.m_blnIsBtnEnable = true;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "\n\n２つのアイコンが同時に流れてくる\nので、ボタンに重なるタイミングで\n同時にタップしてください。";
		rctTutorialInfo.x = 140;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 715;
		rctTutorialInfo.height = 455;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_strSpriteName = "track02";
		tutorialData.m_strTrackName = "同時押しアイコン";
		tutorialData.m_intVoiceIndex = 6204;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_fltPlayTime = 20;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "上手にできましたか？\n次は長押しの\n練習をしてみましょう。\n";
		rctTutorialInfo.x = 50;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 535;
		rctTutorialInfo.height = 355;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_blnIsBtnEnable = true;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "つながっている\nアイコンは長押しになります。\n最初のアイコンのタイミングで\nボタンを押し続け、後ろの\nアイコンのタイミングで離します。";
		rctTutorialInfo.x = 120;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 695;
		rctTutorialInfo.height = 415;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intVoiceIndex = 6203;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_fltPlayTime = 30;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "上手にできましたか？\n次はフリックです。\n";
		rctTutorialInfo.x = 50;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 535;
		rctTutorialInfo.height = 285;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_blnIsBtnEnable = true;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "\n\nアイコンがボタンに重なる\nタイミングで矢印の方向に\n指をすべらせてください。";
		rctTutorialInfo.x = 110;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 695;
		rctTutorialInfo.height = 455;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_strSpriteName = "track03_2";
		tutorialData.m_strTrackName = "フリックアイコン";
		tutorialData.m_intVoiceIndex = 6204;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_fltPlayTime = 40;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "上手にできましたか？\n最後の練習はスライドです。\n";
		rctTutorialInfo.x = 50;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 595;
		rctTutorialInfo.height = 285;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_blnIsBtnEnable = true;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "\n\n長押しと同じく最初の\nアイコンに合わせて押し続け\n後ろのアイコンに合わせて\n隣のボタンの上に\nスライドさせて離します。";
		rctTutorialInfo.x = 120;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 710;
		rctTutorialInfo.height = 555;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_strSpriteName = "track04_0";
		tutorialData.m_strTrackName = "スライドアイコン";
		tutorialData.m_intVoiceIndex = 6201;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_fltPlayTime = 50;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "上手にできましたか？\n基本的な操作は以上です。\n";
		rctTutorialInfo.x = 50;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 595;
		rctTutorialInfo.height = 285;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_blnIsBtnEnable = true;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "タイミングは正確さに応じて\n「EXCELLENT/GREAT\n/GOOD/BAD」の\n4パターンがあります。";
		rctTutorialInfo.x = 60;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 585;
		rctTutorialInfo.height = 355;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intVoiceIndex = 6205;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "またライブ中のテンションが\nMAXになれば、メンバーと\n2人だけのシンクロ空間\n「アイコンタクトモード」\nに突入します。";
		rctTutorialInfo.x = 60;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 585;
		rctTutorialInfo.height = 415;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "「アイコンタクトモード」でも\n基本的な操作は同じですが、\n画面が切り替わり\nボタンが2つになります。";
		rctTutorialInfo.x = 70;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 615;
		rctTutorialInfo.height = 350;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "とっておきのタップテクニックで\nメンバーを全力で\n応援してくださいね！";
		rctTutorialInfo.x = 75;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 655;
		rctTutorialInfo.height = 285;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "それでは、\n次はいよいよ本番です。\n準備はよろしいですか？";
		rctTutorialInfo.x = 30;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 520;
		rctTutorialInfo.height = 285;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intVoiceIndex = 6206;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		// State-change steps set only m_enumChangeState. This one switches to Play after the final
		// practice dialog and before the special-icon dialogs.
		tutorialData = new TutorialData();
		tutorialData.m_enumChangeState = TutorialChangeState.Play;
		_lstTutorialData.Add(tutorialData);

		// This step sets a voice index and nothing else: no message, rectangle or state change.
		tutorialData = new TutorialData();
		tutorialData.m_intVoiceIndex = 6202;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "アイコンには、今\nご説明したものの他に\n特殊なアイコンが\n流れてくることがあります。";
		rctTutorialInfo.x = 60;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 585;
		rctTutorialInfo.height = 350;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "\n\nタップするとメンバーから\nコールが流れます。";
		rctTutorialInfo.x = 75;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 640;
		rctTutorialInfo.height = 395;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_strSpriteName = "track10";
		tutorialData.m_strTrackName = "ボイスアイコン";
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "\n\nタップするとクリア後に\nアクセサリー衣装が手に入ります。\n必ず取りましょう！";
		rctTutorialInfo.x = 125;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 735;
		rctTutorialInfo.height = 430;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_strSpriteName = "track20";
		tutorialData.m_strTrackName = "プレゼントアイコン";
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "ライブクリア後には、アイコンタクト\nモードを思い返して保存できる\n「フラッシュバック」を選べます。\nぜひ最高の瞬間を保存してくださいね！";
		rctTutorialInfo.x = 135;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 760;
		rctTutorialInfo.height = 355;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "今回は尺もありませんので\n「リザルト」へ行きましょう。\nフラッシュバックは後ほど\nじっくりとお楽しみください。";
		rctTutorialInfo.x = 75;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 625;
		rctTutorialInfo.height = 355;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		// This step switches to Result. Each dialog after it, up to the closing steps, sets
		// m_enumFrameType and no face index.
		tutorialData.m_enumChangeState = TutorialChangeState.Result;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "ライブ中に獲得した\nスコアが表示されます。";
		rctTutorialInfo.x = 0;
		// Result-screen rectangles are the only ones with a nonzero negative offset: y here, and x
		// at -30 on the accessory step. The values are stored unchanged.
		rctTutorialInfo.y = -62;
		rctTutorialInfo.width = 515;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_enumFrameType = TutorialFrameType.ResultScore;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "最高コンボ数が表示されます。\nめざせフルコンボ！";
		rctTutorialInfo.x = 157;
		rctTutorialInfo.y = -163;
		rctTutorialInfo.width = 625;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_enumFrameType = TutorialFrameType.ResultCombo;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "獲得したスコアに応じた\nスコアランクが表示されます。";
		rctTutorialInfo.x = 173;
		rctTutorialInfo.y = -179;
		rctTutorialInfo.width = 620;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_enumFrameType = TutorialFrameType.ResultRank;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "プレゼントアイコンで獲得した\nアクセサリーが表示されます。";
		rctTutorialInfo.x = -30;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 625;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_enumFrameType = TutorialFrameType.ResultAccessory;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "スコアランクに応じて\n推しグッズが獲得できます。";
		rctTutorialInfo.x = 50;
		rctTutorialInfo.y = 50;
		rctTutorialInfo.width = 585;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_enumFrameType = TutorialFrameType.ResultGoodsItem;
		_lstTutorialData.Add(tutorialData);

		// Appends the closing steps after the result-screen steps, so one pass through the list
		// covers both. That call also rewinds the cursor.
		SetResultEndTutorialData();
		// Rewinds the cursor so the next read starts at the first step in the list. That step is
		// the first in-live step only when the list was empty before this method ran.
		_intNextIndex = 0;
	}
	/// <summary>
	/// Appends the closing steps: state changes for RecommendAndNameChange, Recommend, NameChange
	/// and End, with dialogs between them. It can also be called on its own to append just this
	/// part. Because it rewinds the cursor to 0, the next read starts at the first step in the
	/// list. That is the new step only if the list was empty.
	/// </summary>
	public void SetResultEndTutorialData(){
		Rect rctTutorialInfo = new Rect();
		TutorialData tutorialData = null;

		// This first closing step does not set m_blnVisibleBG. Every step after it in this method
		// sets it to true.
		tutorialData = new TutorialData();
		tutorialData.m_enumChangeState = TutorialChangeState.RecommendAndNameChange;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "ライブモードのご説明は以上です。\nそれでは、あなたのイチ推しの\nメンバー「推しメン」を\n決めましょう！";
		rctTutorialInfo.x = 85;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 680;
		rctTutorialInfo.height = 350;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		// All closing dialogs use face index 1 and a zero y offset, like the in-live dialogs
		// before the result screen.
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "推しメンは「オプション」から\nいつでも変更することができます。";
		rctTutorialInfo.x = 90;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 695;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		// Recommend comes after the two dialogs that follow the combined RecommendAndNameChange
		// step and before the reward dialogs.
		tutorialData.m_enumChangeState = TutorialChangeState.Recommend;
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "では、私からは\nチュートリアル終了のご褒美に\n「クリスタル」を10個\nプレゼントしておきますので\n有効活用してくださいね。";
		rctTutorialInfo.x = 75;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 625;
		rctTutorialInfo.height = 420;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "プレゼントの受け取りは\n「メール」から、\n衣装の変更は「コーデ」\nから行ってくださいね。";
		rctTutorialInfo.x = 20;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 520;
		rctTutorialInfo.height = 350;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "そうそう、私としたことが\n聞き忘れていました。\n最後にあなたの\nお名前を教えてください。";
		rctTutorialInfo.x = 40;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 550;
		rctTutorialInfo.height = 350;
		tutorialData.m_rectDialog = rctTutorialInfo;
		tutorialData.m_intFaceIndex = 1;
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		tutorialData.m_strMsg = "個性豊かなメンバーたちの応援、\nよろしくお願いしますね。";
		rctTutorialInfo.x = 80;
		rctTutorialInfo.y = 0;
		rctTutorialInfo.width = 660;
		rctTutorialInfo.height = 215;
		tutorialData.m_rectDialog = rctTutorialInfo;
		// This is the only voice index set among the closing steps.
		tutorialData.m_intVoiceIndex = 6207;
		tutorialData.m_intFaceIndex = 1;
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		// NameChange comes directly after the dialogs, so it is the second-to-last step this
		// method appends.
		tutorialData.m_enumChangeState = TutorialChangeState.NameChange;
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		tutorialData = new TutorialData();
		// End is the last step this method appends. Once GetNext returns it, the cursor equals
		// Count and both getters return null until more steps are appended or the cursor moves
		// back.
		tutorialData.m_enumChangeState = TutorialChangeState.End;
		tutorialData.m_blnVisibleBG = true;
		_lstTutorialData.Add(tutorialData);

		// When this method runs inside SetIngameTutorialData, the cursor is reset here and then
		// again by the caller once this returns.
		_intNextIndex = 0;
	}
}

/*
 * Runs the pause dialog shown during play: a close button, retry and retire actions, and three
 * sliding on/off switches for music, sound effects and voice. initialization wires five click
 * events to onClick by index and builds a SwichObject for each switch whose sprite is found.
 * onStart sets each switch from the saved setting, and onUpdate advances their slide animations
 * every frame. Retry and retire each go through a second dialog before storing a CloseType in
 * m_object and closing, while a plain close leaves Default.
 */
using UnityEngine;

//ポーズのダイアログ
public class PauseDialog : DialogBase
{
	/// <summary>
	/// Fraction of the remaining distance covered on each Update. Fill moving from 1 toward 0.2
	/// goes 1, 0.68, 0.488 and so on, and falls below 0.21 after nine frames, which ends the slide.
	/// </summary>
	public const float SWITCH_SPEED = 0.4f;
	
	public enum CloseType
	{
		Default,
		Retry,
		End,
	}
	
	/// <summary>
	/// Drives one sliding switch from a fill sprite and a knob transform. The reported state
	/// changes when a slide finishes, not when it starts, so GetOnOff right after Switch from rest
	/// still returns the value from before the toggle.
	/// </summary>
	public class SwichObject
    {
		UISprite _sprite;
		Transform _button;
		/// <summary>
		/// True while a slide is running; Update does nothing while it is false.
		/// </summary>
		bool _blnStart = false;
		bool _blnOnOff = true;
        
        public SwichObject(UISprite spr, Transform btn){
			_sprite = spr;
			_button = btn;
		}
		
		public bool GetOnOff(){
			return _blnOnOff;
		}
		
		/// <summary>
		/// Places the switch at rest with no animation: on means full fill and the knob at x 272,
		/// off means empty fill and the knob at x 162. The state is recorded even when the sprite
		/// or knob is missing.
		/// </summary>
		public void SetOnOff(bool onoff){
			_blnOnOff = onoff;
			if(_sprite == null || _button == null) {
				return;
			}
            _sprite.fillAmount = (_blnOnOff ? 1f : 0f);
			_button.localPosition = new Vector3(_blnOnOff ? 272f : 162f, 0f,0f);
		}
		
		/// <summary>
		/// From rest this only starts a slide toward the opposite side. During a slide it flips the
		/// state, so Update heads back the other way and a second tap reverses the motion.
		/// </summary>
		public void Switch(){
			if(_blnStart){
				_blnOnOff = !_blnOnOff;
			}
			_blnStart = true;
		}
		
		public void Update()
		{
			if(!_blnStart){
				return;
			}
			if(_sprite == null || _button == null) {
				return;
			}
			
			float x_pos = _button.localPosition.x;
			// The goal is the opposite of the current state: an on switch slides toward the off
			// position (x 162, fill 0.2) and an off switch toward on (x 272, fill 0.8).
			float x_goal = _blnOnOff ? 162f : 272f;
			float fill_goal = _blnOnOff ? 0.2f : 0.8f;
            _sprite.fillAmount = Mathf.Lerp(_sprite.fillAmount, fill_goal, SWITCH_SPEED);
			x_pos = Mathf.Lerp(x_pos, x_goal, SWITCH_SPEED);
			_button.localPosition = new Vector3(x_pos, 0f, 0f);
			
			// The slide ends once the fill is within 0.01 of its goal, checked for the direction
			// being travelled.
			if(_blnOnOff){
				if(_sprite.fillAmount < 0.21f){
					_blnStart = false;
				}
			}else{
				if(_sprite.fillAmount > 0.79f){
					_blnStart = false;
				}
			}
			
			// On finishing, snaps to the exact rest values and only now flips the state, so the
			// state matches the side the knob landed on.
			if(!_blnStart){
                _sprite.fillAmount = (_blnOnOff ? 0f : 1f);
				_blnOnOff = !_blnOnOff;
				_button.localPosition = new Vector3(x_goal, 0f, 0f);
			}
		}		
    }
	
	/// <summary>
	/// Each stays null when its sprite is not found, and every use in this class is guarded by a
	/// null check.
	/// </summary>
	private SwichObject _bgmObject = null;
	private SwichObject _seObject = null;
	private SwichObject _voiceObject = null;
	
	//初期設定
	protected override void initialization ()
	{
		// Single button; its handler only closes, so m_object keeps the Default set at the end of
		// initialization.
		_intDialogHeight = 620;
		_enumButtonType=DialogButtonType.Single;
		_strButton1 = BUTTON_CLOSE;
		m_actButtonClick=delegate(DialogBase d, GameObject obj, DialogButtonPosition pos) {
			CloseDialog();
		};
		
		// Root under which the click events and switch sprites are looked up; the switches are
		// built only when it is found.
		Transform trans = this.transform.FindChild("DialogBase/DialogRoot");
		
		//リトライ
		DialogUtil.SetButtonClickEvent(trans, "EvtRetry", new EventDelegate(delegate() {
			onClick(0);
		}));
		//リタイア
		DialogUtil.SetButtonClickEvent(trans, "EvtRetired", new EventDelegate(delegate() {
			onClick(1);
		}));
		//音楽
		DialogUtil.SetButtonClickEvent(trans, "EvtBGM", new EventDelegate(delegate() {
			onClick(2);
		}));
		//SE
		DialogUtil.SetButtonClickEvent(trans, "EvtSE", new EventDelegate(delegate() {
			onClick(3);
		}));
		//VOICE
		DialogUtil.SetButtonClickEvent(trans, "EvtVoice", new EventDelegate(delegate() {
			onClick(4);
		}));
		
		if(trans != null) {
            Transform bgmTrans = trans.FindChild("EvtBGM/SprOn");
            if (bgmTrans != null)
            {
                _bgmObject = new SwichObject(bgmTrans.GetComponent<UISprite>(), trans.FindChild("EvtBGM/SprOnOff"));
            }
            Transform seTrans = trans.FindChild("EvtSE/SprOn");
            if (seTrans != null)
            {
                _seObject = new SwichObject(seTrans.GetComponent<UISprite>(), trans.FindChild("EvtSE/SprOnOff"));
            }
            Transform voiceTrans = trans.FindChild("EvtVoice/SprOn");
			if(voiceTrans != null){ 
                _voiceObject = new SwichObject(voiceTrans.GetComponent<UISprite>(), trans.FindChild("EvtVoice/SprOnOff"));
			}
		}
		
		// Result of a plain close; retry and retire overwrite it before closing.
		m_object = CloseType.Default;
	}
	
	public void onClick(int pos)
	{
		switch(pos)
		{
		case 0://リトライ
			// Refreshes stamina, then asks whether to spend the song's stamina cost. On confirm it
			// requests a live start for the same song and level, and stores Retry and closes only
			// when the error check passes.
			UserMusicStatusData userdata = DataManager.GetUserMusicStatusData().PlayingMusic;
			//最新のスタミナ状態を取得しておく
			DataManager.GetUserParameterData().UpdateStamina();
			UseStatusDialog dlg = DialogUtil.OpenUseStatusDialog(string.Empty, "スタミナを　"+userdata.MasterMusic.UseStamina+"　消費してライブを\nスタートからやりなおしますか？", UseStatusDialog.VALUE_TYPE.STAMINA, userdata.MasterMusic.UseStamina, () => { 
				Connect352UpdateLiveStart.StartConnection(userdata.Mid, userdata.ChallengeLevel, () => {
					if(ConnectErrorCheckUtility.Check352Error()) {
						m_object = CloseType.Retry;
						CloseDialog();
					}
				}, false);
			});
			dlg.SetNotes("※このライブでの報酬は受け取れません。", 34f);
			break;
		// The right button of the confirmation stores End and closes this dialog; either button
		// closes the confirmation itself.
		case 1://リタイア(問題なければダイアログを閉じる)
			//ここで元の画面に戻るダイアログを表示
            DialogUtil.OpenDefaultDialogDoubleButton(
                "RetiredConfDialog"                    //ダイアログの名前
                , "リタイア"                         //タイトル
                , "ライブを終了しますか？"                //メッセージ
                , 300                               //高さ
                , BUTTON_OK                        //ボタン文字（ネガティブ)
                , BUTTON_CANCEL                        //ボタン文字（ポジティブ）
                , delegate (DialogBase d, GameObject o, DialogButtonPosition p) {    //コールバック
                    switch( p ) {
                    case DialogButtonPosition.Left:
						break;
                    case DialogButtonPosition.Right:
						m_object = CloseType.End;
						CloseDialog();
                        break;
                    }
                    d.CloseDialog();
                }
                , null
                , 0
                , "※このライブでの報酬は受け取れません。"
            );
			break;
		case 2:
			// The saved value is the state read before the slide finishes. Tapping a switch that
			// rests on stores 1 and disables music, and onStart reads 1 back as off, so 1 means
			// disabled. Each tap also resets the in-game music volume to 1.
			if(_bgmObject != null){
				_bgmObject.Switch();
				PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumSetting.BGM, _bgmObject.GetOnOff() ? 1 : 0);
                if(Singleton<SoundManager>.Instance != null) {
                    Singleton<SoundManager>.Instance.SetEnableBGM(!_bgmObject.GetOnOff());
                    Singleton<SoundManager>.Instance.FltMusicVolume_Ingame = 1.0f;  //分かりにくい音量設定を適正になるように調整
                }
			}
			break;
		case 3:
			// Same pattern as music: save the state from before the toggle and pass its negation
			// as the enable flag.
			if(_seObject != null){
				_seObject.Switch();
				PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumSetting.SE, _seObject.GetOnOff() ? 1 : 0);
				if(Singleton<SoundManager>.Instance != null) {
					Singleton<SoundManager>.Instance.SetEnableSE(!_seObject.GetOnOff());
				}
			}
			break;
		case 4:
			if(_voiceObject != null){
				_voiceObject.Switch();
				PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumSetting.VOICE, _voiceObject.GetOnOff() ? 1 : 0);
				if(Singleton<SoundManager>.Instance != null) {
					Singleton<SoundManager>.Instance.SetEnableVoice(!_voiceObject.GetOnOff());
				}
			}
			break;
		}
	}
	
	// Use this for initialization
	protected override void onStart ()
	{
        bool getted;
        int onoff_type = 0;
		if(_bgmObject != null){
            // A missing key or a stored 0 shows the switch as on; any other stored value shows it
            // as off.
            onoff_type = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.BGM, out getted);
			_bgmObject.SetOnOff( (!getted ) || ( getted && ( 0 == onoff_type ) ) );
		}
		if(_seObject != null){
            onoff_type = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.SE, out getted);
			_seObject.SetOnOff( (!getted ) || ( getted && (0 == onoff_type ) ) );
		}
		if(_voiceObject != null){
            onoff_type = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.VOICE, out getted);
			_voiceObject.SetOnOff( (!getted ) || ( getted && (0 == onoff_type ) ) );
		}
	}
	
	// Update is called once per frame
	protected override void onUpdate ()
	{
		// Advances any running switch slides after the base update.
		base.onUpdate();
		
		if(_bgmObject != null){
			_bgmObject.Update();
		}
		if(_seObject != null){
			_seObject.Update();
		}
		if(_voiceObject != null){
			_voiceObject.Update();
		}
	}
}

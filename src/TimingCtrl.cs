/*
 * Runs a tap-timing calibration. A rhythm track plays, the player's taps are matched against five
 * target times, and the average offset is shown in a setting dialog. Start builds the targets,
 * hooks touch input and, in tutorial mode, fades the tutorial texture before opening the intro
 * dialog. Dialog callbacks set _enumState, and Update acts on it: it starts the music, waits for
 * playback, and after 14 seconds averages the offsets. The setting dialog then either loops back
 * to the intro for a retry or ends. Ending stops the timing sound, destroys this object and
 * removes the input manager. _blnDelete tells OnDestroy whether that cleanup already ran.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// タイミング調整
/// </summary>
public class TimingCtrl : MonoBehaviour
{
    /// <summary>
    /// Resource path of the setting dialog opened by _OpenTimingSettindDialog.
    /// </summary>
    private const string PREFAB_TIMING = "Prefabs/Option/TimingSettingDialog";

    /// <summary>
    /// ステート
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Update acts only on Start, StartWait, Play and End. Init means a dialog is open, and
        /// Ready, Conf and Wait record the pressed button until the dialog's close callback turns
        /// them into the next state.
        /// </summary>
        None,
        Init,
        Ready,
        Start,
        StartWait,
        Play,
        Conf,
        Wait,
        End
    }

    /// <summary>
    /// メンバ変数
    /// </summary>
    [HideInInspector]
    public InputManager m_mngInput;
    public UITexture m_tutorialTexture;
    public bool tutorialTiming;
    private State _enumState;
    private ParticleSystem _particleSystem;
    /// <summary>
    /// Five targets, created in Start and cleared on each retry.
    /// </summary>
    private TimingData[] _customTimingData = new TimingData[5]; 
    /// <summary>
    /// Set just before End destroys the object, so OnDestroy does not repeat the cleanup.
    /// </summary>
    private bool _blnDelete;

    /// <summary>
    /// タイミングデータ
    /// </summary>
    private class TimingData
    {
        /// <summary>
        /// Target playback time in seconds.
        /// </summary>
        private float _fltFixTime;
        private int _intCount;
        private bool _blnIsPress;

        public TimingData(float time)
        {
            _fltFixTime = time;
        }

        public void Clear()
        {
            _blnIsPress = false;
            _intCount = 0;
        }

        public bool IsPressEnd()
        {
            return _blnIsPress;
        }

        public bool IsPressTiming(float time)
        {
            // A target accepts a tap only once, and only within 0.5 s either side of its time.
            if (_blnIsPress)
                return false;

            if (Mathf.Abs(time - _fltFixTime) > 0.5f)
                return false;

            return true;
        }

        public int GetTiming()
        {
            return _intCount;
        }

        public void SetTiming(float time)
        {
            _blnIsPress = true;
            // The offset is in hundredths of a second, positive when the tap is early, and
            // truncated toward zero. A target at 7.5 tapped at 7.25 stores 25.
            _intCount = (int)((_fltFixTime - time) * 100);
        }
    }

    /// <summary>
    ///  コールバック
    /// </summary>
    private void Start()
    {
        Singleton<SoundManager>.Instance.InitTiming();
        // The volume stays silent until Update's Start branch raises it to 1.
        Singleton<SoundManager>.Instance.FltMusicVolume_Timing = 0f;

        GameObject cameraObj = GameObject.Find("Camera2D");
        if (cameraObj != null)
        {
            // The input manager added here is destroyed in End or OnDestroy.
            m_mngInput = cameraObj.AddComponent<InputManager>();
            if (m_mngInput != null)
            {
                m_mngInput.m_listenerInput += onTouchListener;
            }
        }

        // The targets are 2 s apart, from 5.5 to 13.5, so their ±0.5 s windows never overlap.
        if (_customTimingData.Length >= 5)
        {
            _customTimingData[0] = new TimingData(5.5f);
            _customTimingData[1] = new TimingData(7.5f);
            _customTimingData[2] = new TimingData(9.5f);
            _customTimingData[3] = new TimingData(11.5f);
            _customTimingData[4] = new TimingData(13.5f);
        }

        if (tutorialTiming == true)
        {
            StartCoroutine(TutorialTimingStart());
        }
        else
        {
            // Hides the main menu during calibration. End shows it again.
            m_tutorialTexture.gameObject.SetActive(false);
            MenuStatusSetting.CustomGetSceneChanger.SetMainObjectActive(false);

            MenuStatusSetting.SetVisible(false, false);
            TimingStart();
        }
    }

    IEnumerator TutorialTimingStart()
    {
        yield return new WaitForSeconds(2f);

        float alpha = 1.0f;
        // Alpha drops by 2 per second, so the fade takes about half a second after the 2 s wait.
        while (alpha > 0f)
        {
            m_tutorialTexture.color = new Color(1f, 1f, 1f, alpha);
            yield return 0;
            alpha -= Time.deltaTime * 2f;
        }

        m_tutorialTexture.color = new Color(1f, 1f, 1f, alpha);
        m_tutorialTexture.gameObject.SetActive(false);

        TimingStart();
    }

    private void TimingStart()
    {
        // Effect played on each accepted tap.
        _particleSystem = DialogUtil.GetSelectComponent<ParticleSystem>(gameObject, "SprTrackButton/TapTouchEffect");

        if (tutorialTiming == true)
        {
            _OpenConfDialogTutorial();
        }
        else
        {
            _OpenConfDialog();
        }
    }

    /// <summary>
    ///  更新
    /// </summary>
    private void Update()
    {
        switch (_enumState)
        {
        case State.Start:
            {
                // Rewinds so the target times are measured from the start of the track.
                Singleton<SoundManager>.Instance.FltPlayTime_Timing = 0f;
                Singleton<SoundManager>.Instance.PlayBGM_Timing();
                Singleton<SoundManager>.Instance.FltMusicVolume_Timing = 1f;
                _enumState = State.StartWait;
            }
            break;
        case State.StartWait:
            {
                // Playback is requested every frame until the sound manager reports playing. Only
                // then does Play begin.
                Singleton<SoundManager>.Instance.PlayBGM_Timing();
                if (Singleton<SoundManager>.Instance.BlnPlaying_Timing)
                {
                    if (BuildInfo.IsEnableDebugFunction)
                    {
                        _test = Time.realtimeSinceStartup;
                    }
                    _enumState = State.Play;
                }
            }
            break;
        case State.Play:
            {
                // Finishes when the music stops or passes 14 s, just after the last window closes
                // at 14.0.
                if (!Singleton<SoundManager>.Instance.BlnPlaying_Timing || Singleton<SoundManager>.Instance.FltPlayTime_Timing > 14f)
                {
                    Singleton<SoundManager>.Instance.StopBGM_Timing();

                    int num = 0;
                    int timing = 0;

                    foreach (TimingData data in _customTimingData)
                    {
                        if (data.IsPressEnd())
                        {
                            timing += data.GetTiming();
                            num++;
                            DebugLog.Default(num + "回目 " + data.GetTiming());
                        }
                    }

                    if (num > 0)
                    {
                        // Integer division truncates toward zero, so offsets 25, 10 and -5 average
                        // to 10. With no accepted taps, 0 is shown.
                        timing = Mathf.FloorToInt(timing / num);
                        timing = DeviceTimingParam.Correction(timing);
                    }

                    //タイミング設定
                    _OpenTimingSettindDialog(timing);
                }
            }            
            break;
        case State.End:
            {
                if (tutorialTiming == true)
                {
                    if (Singleton<SoundManager>.Instance != null)
                    {
                        Singleton<SoundManager>.Instance.DestroyTiming();
                        Singleton<SoundManager>.Instance.SetBGMVolume(1f);
                    }

                    // The flag is set before Destroy so OnDestroy skips the cleanup. Destroy takes
                    // effect after the frame, so the lines after it still run.
                    _blnDelete = true;
                    Destroy(gameObject);

                    if (m_mngInput != null)
                    {
                        Destroy(m_mngInput);
                    }
                }
                else
                {
                    // Shows the main menu that Start hid.
                    MenuStatusSetting.CustomGetSceneChanger.SetMainObjectActive(true);
                    MenuStatusSetting.SetVisible(true, true);


                    if (Singleton<SoundManager>.Instance != null)
                    {
                        Singleton<SoundManager>.Instance.DestroyTiming();
                        Singleton<SoundManager>.Instance.SetBGMVolume(1f);
                    }

                    _blnDelete = true;
                    Destroy(gameObject);

                    if (m_mngInput != null)
                    {
                        Destroy(m_mngInput);
                    }
                    MenuStatusSetting.CustomGetSceneChanger.ExecBGM(SceneChanger.PAGE_KIND.OPTION);
                    
                }
            }            
            break;
        }
    }

    /// <summary>
    ///  終了処理.
    /// </summary>
    private void OnDestroy()
    {
        // Cleans up sound and input when the object is destroyed by anything other than the End
        // branch.
        if (!_blnDelete)
        {
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.DestroyTiming();
                Singleton<SoundManager>.Instance.SetBGMVolume(1f);
            }

            if (m_mngInput != null)
            {
                Destroy(m_mngInput);
            }
        }
    }

    /// <summary>
    /// タッチ
    /// </summary>
    private void onTouchListener(InputType type, int fingerId, GameObject hitObject, DirectionType direction)
    {
        switch (type)
        {
        // Only a press is scored. Release and flick are ignored.
        case InputType.Press:
            OnPressTiming();
            break;
        case InputType.Release:
            break;
        case InputType.Flick:
            break;
        }
    }

    /// <summary>
    /// tap
    /// </summary>
    public void OnPressTiming()
    {
        float time = Singleton<SoundManager>.Instance.FltPlayTime_Timing;
        bool press = false;

        DebugLog.Default("tap frame:" + Singleton<SoundManager>.Instance.FltPlayTime_Timing + " time:" + (Time.realtimeSinceStartup - _test));

        // The first unpressed target whose window holds the current play time takes the tap, so
        // each tap fills at most one target.
        foreach (TimingData data in _customTimingData)
        {
            if (data.IsPressTiming(time) && !data.IsPressEnd())
            {
                data.SetTiming(time);
                press = true;
                break;
            }
        }

        // Taps outside every window give no sound and no effect.
        if (!press)
        {
            return;
        }

        Singleton<SoundManager>.Instance.PlaySE_Timing();
        if (_particleSystem != null)
        {
            _particleSystem.Play();
        }
    }

    /// <summary>
    /// タイミング調整ダイアログ.
    /// </summary>
    private void _OpenConfDialogTutorial()
    {
        // Init keeps Update idle while the dialog is open.
        _enumState = State.Init;

        DialogUtil.OpenDefaultDialogSingleButton(
            "TimingDialog",
            "タイミング調整",
            "リズムアイコンのタップのタイミングを調整します。\n設定を開始すると、一定のリズムが鳴り出します。\nその中で高い音がした時にだけ、タップしてください。\n高い音は全部で5回鳴ります。\n\nOKボタンで設定開始です。",
            390,
            string.Empty,
            (_, __, button) =>
            {
                // The single button records Ready. The close callback then moves to Start whatever
                // was pressed.
                _enumState = State.Ready;
                _.CloseDialog();
            },
            (_, dialogResult) =>
            {
                _enumState = State.Start;
            },
            0f,
            string.Empty);
    }

    /// <summary>
    /// Debug timestamp taken when playback starts, used only in the tap log.
    /// </summary>
    private float _test;

    /// <summary>
    /// タイミング調整ダイアログ.
    /// </summary>
    private void _OpenConfDialog()
    {
        _enumState = State.Init;



        DialogUtil.OpenDefaultDialogTripleButton(
            "TimingDialog",
            "タイミング調整",
            "リズムアイコンのタップのタイミングを調整します。\n設定を開始すると、一定のリズムが鳴り出します。\nその中で高い音がした時にだけ、タップしてください。\n高い音は全部で5回鳴ります。\n\nOKボタンで設定開始です。",
            390,
            string.Empty,
            "ButtonSkip",
            "ButtonCancel",
            (_, __, button) =>
            {
                // Left records Conf, Right records Ready, and any other button records Wait. The
                // close callback acts on this.
                switch(button)
                {
                case DialogButtonPosition.Left:
                    _enumState = State.Conf;
                    break;
                case DialogButtonPosition.Right:
                    _enumState = State.Ready;
                    break;
                default:
                    _enumState = State.Wait;
                    break;
                }
                _.CloseDialog();
            },
            (_, dialogResult) =>
            {
                // Wait ends calibration and Ready starts the music. Conf opens the setting dialog
                // with the stored timing, or 0 when none is saved.
                if (_enumState == State.Wait)
                {
                    _enumState = State.End;
                }
                else if (_enumState == State.Ready)
                {
                    _enumState = State.Start;
                }
                else if(_enumState == State.Conf)
                {
                    bool isExist;
                    int timing = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.TIMING, out isExist);
                    _OpenTimingSettindDialog(isExist ? timing : 0);
                }
            });
    }

    /// <summary>
    /// タイミング調整ダイアログ.
    /// </summary>
    private void _OpenTimingSettindDialog(int timing)
    {
        // Setting Conf takes Update out of the Play branch, which would otherwise reopen this
        // dialog every frame.
        _enumState = State.Conf;

        var dialog = DialogUtil.OpenDialog<TimingSettindDialog>(PREFAB_TIMING, false);
        if (dialog != null)
        {
            dialog.SetTimingValue(timing);

            dialog.m_actButtonClick = (_, __, button) =>
                {
                    // Left means retry. Any other button finishes through Wait and then End.
                    if (button == DialogButtonPosition.Left)
                    {
                        _enumState = State.Ready;
                    }
                    else
                    {
                        _enumState = State.Wait;
                    }
                };

            dialog.m_actCloseDialog = (_, dialogResult) =>
                {
                    if (_enumState == State.Wait)
                    {
                        _enumState = State.End;
                    }
                    else if (_enumState == State.Ready)
                    {
                        // Clears each target's press, so every target can be hit again on the next
                        // run.
                        foreach (TimingData data in _customTimingData)
                        {
                            data.Clear();
                        }

                        if (tutorialTiming == true)
                        {
                            _OpenConfDialogTutorial();
                        }
                        else
                        {
                            _OpenConfDialog();
                        }
                    }
                };
        }
    }
}

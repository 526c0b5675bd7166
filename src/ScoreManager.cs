/*
 * Keeps the judgement counts, combo, total score and tension gauge for one play, and mirrors them
 * on sprites and a label that the constructor finds in the scene by path. SetResult is the entry
 * point for each judged note. It updates the counts and the combo and redraws the combo digits.
 * Then setScore adds points and maps the score ratio onto the score gauge fill, and
 * setTensionGauge moves the tension gauge. GetRank reads that gauge fill back, so the rank follows
 * from the last setScore call. IntMaxScore is the divisor of that ratio, so callers set it before
 * results arrive. Clear returns every value and widget to the empty state for a new run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ScoreManager
/// </summary>
public class ScoreManager
{
    /// <summary>
    /// フィールドメンバ
    /// </summary>
    private LabelExtension _lblScore;
    /// <summary>
    /// Parent of the combo sprites. updateCombo pulses its scale and Clear sets it back to one.
    /// </summary>
    private Transform _trnCombo;
    private UISprite _sprComboText;
    private UISprite _sprCombo1;
    private UISprite _sprCombo10;
    private UISprite _sprCombo100;
    /// <summary>
    /// Colour keys used to build sprite names as "combo_&lt;colour&gt;" and
    /// "num_&lt;colour&gt;_&lt;digit&gt;". The entry is picked by _intComboChangeIndex, which is
    /// clamped to the last entry.
    /// </summary>
    private string[] _strComboObjectNames = new string[]
    {
        "blue",
        "yellow",
        "pink"
    };
    /// <summary>
    /// Goes up by one each time the combo lands exactly on the next multiple of 100, and drops to 0
    /// when the combo breaks. For example, 100 gives 1 (yellow), 200 gives 2 (pink), and 300 gives
    /// 3, which is clamped to pink.
    /// </summary>
    private int _intComboChangeIndex;
    private UISprite _sprScoreGauge;
    private UISprite _sprTensionGauge;
    private UISprite _sprCool;
    private UISprite _sprMax;
    private UISprite _sprTime;
    private UISprite _sprTimeGauge;

    /// <summary>
    /// Count per judgement, indexed by the integer value of TrackResultType. It has four slots.
    /// </summary>
    private int[] _intScoreResult = new int[4];
    private int _intCombCount;
    private int _intCombCountMax;
    private int _intTotalScore;
    /// <summary>
    /// Points per note before multipliers, fixed once in the constructor.
    /// </summary>
    private int _intBaseValue;
    /// <summary>
    /// Held between 0 and TENSION_GAUGE_MAX by setTensionGauge.
    /// </summary>
    private float _fltTensionGauge = GameParam.TENSION_GAUGE_DEFAULT;
    /// <summary>
    /// The row is IntDifficulty minus 1 and the column is the integer value of the judgement; the
    /// cell is added to the tension gauge. Column 0 is negative in every row and the other columns
    /// are positive. Higher rows drain more and fill less, so row 5, column 0 subtracts 5.
    /// </summary>
    private float[][] _arryDifficultyRate = new float[][]
     {
        new float[]{-2f, 1.0f, 1.25f, 1.67f},
        new float[]{-3f, 0.84f, 1f, 1.43f},
        new float[]{-3.5f, 0.67f, 0.84f, 1.25f},
        new float[]{-4f, 0.56f, 0.72f, 1.12f},
        new float[]{-5f, 0.50f, 0.625f, 0.84f}
     };

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ScoreManager()
    {
        // Each lookup that fails leaves its fields null, and every later update of that widget
        // checks for null and is skipped.
        GameObject comboRoot = GameObject.Find("RootCombo");
        if (comboRoot != null)
        {
            _trnCombo = comboRoot.transform.FindChild("Combo");
            _sprComboText = getSprite(_trnCombo.gameObject, "SprCombo");
            _sprCombo1 = getSprite(_trnCombo.gameObject, "SprCombo_1");
            _sprCombo10 = getSprite(_trnCombo.gameObject, "SprCombo_10");
            _sprCombo100 = getSprite(_trnCombo.gameObject, "SprCombo_100");
        }

        GameObject scoreBG = GameObject.Find("RootScore/SprScoreBG");
        if (scoreBG != null)
        {
            _sprScoreGauge = getSprite(scoreBG, "SprScoreGauge");
        }

        GameObject scoreRoot = GameObject.Find("RootScore/SprScoreValue");
        if (scoreRoot != null)
        {
            Transform trn = scoreRoot.transform.FindChild("LblScore");
            if (trn != null)
            {
                _lblScore = trn.GetComponent<LabelExtension>();
            }
        }

        GameObject tensionBG = GameObject.Find("RootTension/SprTensionBG");
        if (tensionBG != null)
        {
            _sprTensionGauge = getSprite(tensionBG, "SprTensionGauge");
            _sprCool = getSprite(tensionBG, "SprCool");
            _sprMax = getSprite(tensionBG, "SprMax");
            _sprTime = getSprite(tensionBG, "SprTime");
            _sprTimeGauge = getSprite(tensionBG, "SprTimeGauge");
        }

        // Difficulty 1 pins the tension gauge at max in setTensionGauge. The max score stays 0
        // until the caller sets it.
        IntDifficulty = 1;
        IntMaxScore = 0;
        IntCombFull = 0;
        // The playing unit value is floored before it is added, so 12.7 adds 12 to
        // BASE_SCORE_VALUE.
        _intBaseValue = GameParam.BASE_SCORE_VALUE + Mathf.FloorToInt((float)DataManager.GetUserMusicStatusData().GetPlayingUnitValue());

        // Resets the counters and puts the widgets into the empty state.
        Clear();
    }

    /// <summary>
    /// 現在のコンボ数
    /// </summary>
    public int IntCombCount
    {
        get { return _intCombCount; }
    }

    /// <summary>
    /// 最大のコンボ数
    /// </summary>
    public int IntCombCountMax
    {
        get { return _intCombCountMax; }
    }

    /// <summary>
    /// コンボが全部繋がったかどうか
    /// </summary>
    public int IntCombFull
    {
        get;
        set;
    }

    /// <summary>
    /// 判定に対する結果
    /// </summary>
    public int[] IntScoreResult
    {
        get { return _intScoreResult; }
    }

    /// <summary>
    /// トータルのスコア
    /// </summary>
    public int IntTotalScore
    {
        get { return _intTotalScore; }
    }

    /// <summary>
    /// 満点が出る時のスコア
    /// </summary>
    public int IntMaxScore
    {
        get;
        set;
    }

    /// <summary>
    /// テンションゲージの値
    /// </summary>
    public float FltTensionGauge
    {
        get { return _fltTensionGauge; }
    }

    /// <summary>
    /// テンションゲージはMAXかどうか
    /// </summary>
    public bool BlnTensionGaugeMax
    {
        // Exact float equality works here because capping in setTensionGauge and
        // SetTutorialTensionGauge assigns the constant itself.
        get { return (_fltTensionGauge == GameParam.TENSION_GAUGE_MAX); }
    }

    /// <summary>
    /// 現在の難易度
    /// </summary>
    public int IntDifficulty
    {
        get;
        set;
    }

    /// <summary>
    /// 子オブジェクトからスプライトを持ってくる
    /// </summary>
    private UISprite getSprite(GameObject root, string name)
    {
        // Returns null when the root or child is missing or has no UISprite. Every caller
        // null-checks the result.
        if (root != null)
        {
            Transform trn = root.transform.FindChild(name);
            if (trn != null)
            {
                return trn.GetComponent<UISprite>();
            }
        }

        return null;
    }

    /// <summary>
    /// 判定結果をセット
    /// </summary>
    public void SetResult(TrackResultType type, TrackObject obj, bool eyeContact, bool tutorial)
    {
        // The integer value of the judgement must fall in 0..3 to index the four-slot array.
        _intScoreResult[(int)type]++;

        //コンボ計算
        if ((int)type >= (int)TrackResultType.Good)
        {
            // Judgements ordered at or above Good extend the combo and may raise the recorded
            // maximum. Any lower one resets the combo to 0.
            _intCombCount++;
            if (_intCombCountMax < _intCombCount)
            {
                _intCombCountMax = _intCombCount;
            }
        }
        else
        {
            _intCombCount = 0;
        }

        // The combo sprites are shown only while the combo is above zero. A break hides all of
        // them further down.
        bool isUpdate = _intCombCount > 0;
        if (isUpdate)
        {
            // The colour steps only on an exact hundred, so skipping past one leaves the colour
            // unchanged.
            if ((_intComboChangeIndex + 1) * 100 == _intCombCount)
            {
                _intComboChangeIndex++;
            }

            int index = _intComboChangeIndex;
            if (index >= _strComboObjectNames.Length)
            {
                index = _strComboObjectNames.Length - 1;
            }

            if (_sprComboText != null)
            {
                _sprComboText.spriteName = "combo_" + _strComboObjectNames[index];
            }

            // Splits the combo into display digits, so 237 gives hundred 2, ten 3 and one 7.
            int hundred = _intCombCount / 100;
            int ten = (_intCombCount - hundred * 100) / 10;
            int one = _intCombCount % 10;

            if (_sprCombo1 != null)
            {
                _sprCombo1.spriteName = "num_" + _strComboObjectNames[index] +"_" + one;
            }

            if (_sprCombo10 != null)
            {
                _sprCombo10.spriteName = "num_" + _strComboObjectNames[index] + "_" + ten;
            }

            if (_sprCombo100 != null)
            {
                _sprCombo100.spriteName = "num_" + _strComboObjectNames[index] + "_" + hundred;
            }

            // Every 50th consecutive hit pulses the combo. The coroutine runs on GameManager
            // because this class is not a MonoBehaviour and cannot start coroutines itself.
            if ((_intCombCount % 50 == 0) && Singleton<GameManager>.Instance != null)
            {
                Singleton<GameManager>.Instance.StartCoroutine(updateCombo());
            }
        }
        else
        {
            // The combo broke, so the next streak starts again from the first colour.
            _intComboChangeIndex = 0;
        }

        if (_sprComboText != null)
        {
            _sprComboText.gameObject.SetActive(isUpdate);
        }
            
        if (_sprCombo1 != null)
        {
            _sprCombo1.gameObject.SetActive(isUpdate);
        }
             
        if (_sprCombo10 != null)
        {
            _sprCombo10.gameObject.SetActive(isUpdate);
        }
            
        if (_sprCombo100 != null)
        {
            _sprCombo100.gameObject.SetActive(isUpdate);
        }

        //スコア計算
        setScore(type, obj, eyeContact);

        //ゲージ計算
        if (!eyeContact && !tutorial)
        {
            // The score is added for every judgement, but the tension gauge moves only outside eye
            // contact and tutorial.
            setTensionGauge(type);
        }
    }

    /// <summary>
    /// コンボのアニメーション
    /// </summary>
    private IEnumerator updateCombo()
    {
        if (_trnCombo == null)
        {
            yield break;
        }

        // Starts from unit scale so the pulse grows from 1 each time.
        _trnCombo.localScale = Vector3.one;

        float max = 1.5f;
        float time = 0.3f;
        // The total scale travel is 1.0 (up 0.5, then down 0.5). GetRate turns it and the 0.3
        // duration into the step, which is computed once and used in both loops.
        float val = (max - 1f) * 2;
        float fVal = GameParam.GetRate(val, time);
        Vector3 scale = Vector3.one;
        while (scale.x < max)
        {
            scale.x += fVal;
            scale.y += fVal;
            _trnCombo.localScale = scale;
            yield return null;
        }

        // The last step can overshoot, so the scale is snapped to exactly max.
        scale.x = max;
        scale.y = max;
        _trnCombo.localScale = scale;

        while (scale.x > 1f)
        {
            scale.x -= fVal;
            scale.y -= fVal;
            _trnCombo.localScale = scale;
            yield return null;
        }

        // The shrink loop can go below 1, so the scale is set back to exactly one.
        _trnCombo.localScale = Vector3.one;
    }

    /// <summary>
    /// 目線の着目に関するゲージのイネーブルを切り替え
    /// </summary>
    public void ChangeMode(bool eyeContact)
    {
        // A true second argument hides the widget. Eye contact on hides the tension gauge, Cool
        // and Max and shows the time widgets; eye contact off reverses this.
        changeActive(_sprTensionGauge, eyeContact);
        changeActive(_sprCool, eyeContact);
        changeActive(_sprMax, eyeContact);
        changeActive(_sprTime, !eyeContact);
        changeActive(_sprTimeGauge, !eyeContact);
    }

    /// <summary>
    /// ランク情報
    /// </summary>
    public LiveRank GetRank()
    {
        // The thresholds equal the breakpoints of the fill mapping in setScore, so each rank
        // matches a score-ratio band. A ratio of 0.5 fills 0.4345 and gives C. Without the gauge
        // sprite the result is Failed.
        if (_sprScoreGauge == null)
        {
            return LiveRank.Failed;
        }

        if (_sprScoreGauge.fillAmount <= 0.147f)
        {
            return LiveRank.LessD;
        }
        
        if (_sprScoreGauge.fillAmount <= 0.33f)
        {
            return LiveRank.D;
        }
        
        if (_sprScoreGauge.fillAmount <= 0.539f)
        {
            return LiveRank.C;
        }
        
        if (_sprScoreGauge.fillAmount <= 0.75f)
        {
            return LiveRank.B;
        }
        
        if (_sprScoreGauge.fillAmount <= 0.876f)
        {
            return LiveRank.A;
        }
        
        if (_sprScoreGauge.fillAmount <= 0.944f)
        {
            return LiveRank.S;
        }

        return LiveRank.SS;
    }

    /// <summary>
    /// 非表示にしたり、表示にしたり
    /// </summary>
    private void changeActive(Component obj, bool isInactive)
    {
        if (obj == null)
        {
            return;
        }

        // SetActive is called only when the current state differs from the wanted one.
        if (obj.gameObject.activeSelf == true && isInactive == true)
        {
            obj.gameObject.SetActive(false);
        }
        else if (obj.gameObject.activeSelf == false && isInactive == false)
        {
            obj.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    ///  スコア計算
    /// </summary>
    private void setScore(TrackResultType type, TrackObject obj, bool eyeContact)
    {
        //曲にかける値
        float songValue = 1f;
        // Note-type multiplier: voiced Default and SyncDefault give 1.3, LongTap, Slider and
        // SyncLongTap give 1.25, and Flick gives 1.1. Any other type keeps 1.
        switch (obj.TrackData.Type)
        {
        case TrackType.Default:
            {
                float vocal = obj.TrackData.Voice ? 1.3f : 1f;
                songValue = vocal;
                break;
            }
        case TrackType.SyncDefault:
            {
                float vocal = obj.TrackData.Voice ? 1.3f : 1f;
                songValue = vocal;
                break;
            }
        case TrackType.LongTap:
            songValue = 1.25f;
            break;
        case TrackType.Flick:
            songValue = 1.1f;
            break;
        case TrackType.Slider:
            songValue = 1.25f;
            break;
        case TrackType.SyncLongTap:
            songValue = 1.25f;
            break;
        }

        //判定に関する値
        float resultValue = 0f;
        // Judgements other than these three leave the multiplier at 0, so they add no points.
        switch (type)
        {
        case TrackResultType.Excellent:
            resultValue = 1.3f;
            break;
        case TrackResultType.Great:
            resultValue = 1.2f;
            break;
        case TrackResultType.Good:
            resultValue = 1.0f;
            break;
        }

        //コンボに関する値
        float combValue = 1f;
        // _intCombCount already includes this hit. The tiers apply strictly above 50, 100, 200 and
        // 300.
        if (_intCombCount > 300)
        {
            combValue = 1.4f;
        }
        else if (_intCombCount > 200)
        {
            combValue = 1.3f;
        }
        else if (_intCombCount > 100)
        {
            combValue = 1.25f;
        }
        else if (_intCombCount > 50)
        {
            combValue = 1.1f;
        }

        float eyecValue = 1f;
        if (eyeContact)
        {
            eyecValue = 1.7f;
        }

        // With a base of 100, a Flick judged Excellent at combo 120 with eye contact gives 100 ×
        // 1.1 × 1.3 × 1.25 × 1.7 ≈ 303.9, which floors to 303 points.
        _intTotalScore += Mathf.FloorToInt(_intBaseValue * songValue * resultValue * combValue * eyecValue);
        if (_lblScore != null)
        {
            _lblScore.text = CommonLib.ToStringWithComma<int>(_intTotalScore, string.Empty, string.Empty);
        }

        float val = (float)_intTotalScore / (float)IntMaxScore;

        // Maps the score ratio piecewise-linearly onto the gauge fill. The ratios 0.15, 0.4, 0.6,
        // 0.78, 0.9, 0.97 and 1.0 land on 0.147, 0.33, 0.539, 0.75, 0.876, 0.944 and 1.0. For
        // example, 0.5 maps to 0.33 + 0.1 × 1.045 = 0.4345.
        if (val <= 0.15f)
        {
            val *= 0.98f;
        }
        else if (val <= 0.4f)
        {
            val = 0.147f + (val - 0.15f) * 0.732f;
        }
        else if (val <= 0.6f)
        {
            val = 0.33f + (val - 0.4f) * 1.045f;
        }
        else if (val <= 0.78f)
        {
            val = 0.539f + (val - 0.6f) * 1.17222222222222222222222222222222f;
        }
        else if (val <= 0.9f)
        {
            val = 0.75f + (val - 0.78f) * 1.05f;
        }
        else if (val <= 0.97f)
        {
            val = 0.876f + (val - 0.9f) * 0.97142857142857142857142857142857f;
        }
        else
        {
            val = 0.944f + (val - 0.97f) * 1.8666666666666666666666666666667f;
        }

        if (_sprScoreGauge != null)
        {
            _sprScoreGauge.fillAmount = val;
        }
    }

    /// <summary>
    /// ゲージ計算
    /// </summary>
    private void setTensionGauge(TrackResultType type)
    {
        // Difficulty 1 reads the first row. Difficulties beyond the table's five rows skip the
        // change.
        if (_arryDifficultyRate.Length > IntDifficulty - 1)
        {
            _fltTensionGauge += _arryDifficultyRate[IntDifficulty - 1][(int)type];
        }

        if (_fltTensionGauge <= 0f)
        {
            _fltTensionGauge = 0;
        }
        else if (_fltTensionGauge > GameParam.TENSION_GAUGE_MAX)
        {
            _fltTensionGauge = GameParam.TENSION_GAUGE_MAX;
        }

        // On difficulty 1 the gauge is forced to max after every judgement, whatever the table
        // gave.
        if (IntDifficulty == 1)
        {
            _fltTensionGauge = GameParam.TENSION_GAUGE_MAX;
        }

        if (_sprTensionGauge != null)
        {
            // Shows the gauge as a fraction of TENSION_GAUGE_MAX.
            _sprTensionGauge.fillAmount = (_fltTensionGauge / GameParam.TENSION_GAUGE_MAX);
        }
    }

    /// <summary>
    /// 目線のゲージ
    /// </summary>
    public void SetEyeContactGauge(float val)
    {
        if (_sprTimeGauge != null)
        {
            // The fill is set to the caller's value as given, with no clamping here.
            _sprTimeGauge.fillAmount = val;
        }
    }

    /// <summary>
    /// テンションゲージを元に戻す
    /// </summary>
    public void ResetTensionGauge()
    {
        _fltTensionGauge = GameParam.TENSION_GAUGE_DEFAULT;
        if (_sprTensionGauge != null)
        {
            // Shows the half-full fill.
            _sprTensionGauge.fillAmount = 0.5f;
        }
    }

    /// <summary>
    /// 各フィールドの初期化をする
    /// </summary>
    public void Clear()
    {
        // Zeroes the count for every judgement slot.
        for (int cntI = 0; cntI < _intScoreResult.Length; cntI++)
        {
            _intScoreResult[cntI] = 0;
        }

        _intCombCount = 0;
        _intCombCountMax = 0;
        _intTotalScore = 0;

        _fltTensionGauge = GameParam.TENSION_GAUGE_DEFAULT;

        _intComboChangeIndex = 0;

        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.StopCoroutine(updateCombo());
        }

        if (_trnCombo != null)
        {
            // A pulse may have been partway through, so the scale is set back to one.
            _trnCombo.localScale = Vector3.one;
        }

        if (_sprComboText != null)
        {
            _sprComboText.gameObject.SetActive(false);
        }

        if (_sprCombo1 != null)
        {
            _sprCombo1.gameObject.SetActive(false);
        }

        if (_sprCombo10 != null)
        {
            _sprCombo10.gameObject.SetActive(false);
        }

        if (_sprCombo100 != null)
        {
            _sprCombo100.gameObject.SetActive(false);
        }

        if (_lblScore != null)
        {
            _lblScore.text = "0";
        }

        if (_sprScoreGauge != null)
        {
            _sprScoreGauge.fillAmount = 0f;
        }

        if (_sprTensionGauge != null)
        {
            _sprTensionGauge.fillAmount = 0.5f;
        }
    }

    /// <summary>
    /// Fills the gauge and sets the value to max, so BlnTensionGaugeMax reports true.
    /// </summary>
    public void SetTutorialTensionGauge()
    {
        if (_sprTensionGauge != null)
        {
            _sprTensionGauge.fillAmount = 1.0f;
        }
        _fltTensionGauge = GameParam.TENSION_GAUGE_MAX;
    }
}

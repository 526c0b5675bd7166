/*
 * Runs a blink on a model's blink morph as a coroutine: SetMorph builds it, PlayMorph starts it
 * and StopMorph halts it. The coroutine ramps the weight up to 1, sets it to morphWeight, ramps it
 * back to 0, then clears the stored coroutine and calls the callback.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// まばたきモーフヘルパー
/// </summary>
public class BlinkMorphHelper : MonoBehaviour
{
    /// <summary>
    /// プロパティ
    /// </summary>
    public bool isAnimating { get { return (_blnIsAnimating); } }

    /// <summary>
    /// アウェイク
    /// </summary>
    private void Awake()
    {
        _model = GetComponent<MMD4MecanimModel>();
		if (_model != null)
		{
			_modelMorph = _model.GetMorph(_strMorphName);
			if (_modelMorph != null)
			{
				_modelMorph.weight = 0.0f;
				_modelMorph.weight2 = 1.0f;
			}
		}
    }

	public void SetMorph(System.Action act, float speed = 0.05f, float morphWeight = 1.0f)
	{
		// While a blink is pending, the existing coroutine is restarted and this call's speed,
		// morphWeight and act are ignored.
		if (_coroutine != null) {
			PlayMorph();
			return;
		}
        
		this._coroutine = this._UpdateMorph(speed, morphWeight, act);
		this.PlayMorph();
	}

	public void PlayMorph()
	{
		if (_coroutine != null)
		{
			StartCoroutine(_coroutine);
		}
	}

	public void StopMorph()
	{
		if (_coroutine != null)
		{
			StopCoroutine(_coroutine);
		}
	}

	/// <summary>
	/// モーフ更新
	/// </summary>

	private IEnumerator _UpdateMorph(float speed = 0.05f, float morphWeight = 1.0f, System.Action act = null)
	{
		while (_model == null) {
			_model = GetComponent<MMD4MecanimModel>();
			DebugLog.Error("モデルが・・・");
			yield return null;
		}

		while (_modelMorph == null) {
			_modelMorph = _model.GetMorph(_strMorphName);
			if (_modelMorph != null) {
				break;
			}
			DebugLog.Error("モーフが無い・・・");
			yield return null;
		}
		if (_modelMorph == null) {
			DebugLog.Error("モーフが無い！！");
			yield break;
		}

		// 初期化
		_modelMorph.weight = 0.0f;
		_modelMorph.weight2 = 1.0f;

		_blnIsAnimating = true;

		var stepValue = 1.0f;
		if (speed > 0.0f) {
			// The step is fixed from the first frame. At speed 0.05 and 1/60 s per frame it is
			// about 0.33, so each ramp takes about three frames. A speed of 0 or less moves the
			// weight in one step.
			stepValue = Time.deltaTime / speed;
		}

		{
			var weight = 1.0f;

			while (_modelMorph.weight != weight) {

				MMD4MecanimCommon.Approx(ref _modelMorph.weight, weight, stepValue);
				// weight2 is driven from a field that persists across blinks, so once it reaches 1
				// it stays there.
				MMD4MecanimCommon.Approx(ref _fltWeight2, 1.0f, stepValue);
				_modelMorph.weight2 = _fltWeight2;

				yield return null;
			}
			// The down ramp starts from morphWeight. For example, 0.5 ramps from 0.5 to 0.
			_modelMorph.weight = morphWeight;

			weight = 0.0f;

			while (_modelMorph.weight != weight) {

				MMD4MecanimCommon.Approx(ref _modelMorph.weight, weight, stepValue);
				MMD4MecanimCommon.Approx(ref _fltWeight2, 1.0f, stepValue);
				_modelMorph.weight2 = _fltWeight2;

				yield return null;
			}
		}

		// Cleared before the callback so that act can call SetMorph to start a new blink.
		this._coroutine = null;
		_blnIsAnimating = false;

		if (act != null) {
			act();
		}
	}

    /// <summary>
    /// フィールド
    /// </summary>
    private MMD4MecanimModel _model;
    private MMD4MecanimModel.Morph _modelMorph;
    private float _fltWeight2 = 0.0f;
    private bool _blnIsAnimating = false;
	private System.Collections.IEnumerator _coroutine;
	private string _strMorphName = "まばたき";
}

/*
 * Shows one character model for debugging. Start makes a "ModelRoot" child under this object, and
 * each model is created beneath that root. OnGUI draws a vertical column of buttons that load,
 * delete, animate, knock over, stop or show and hide the current model, all through
 * _modelComponent. OnDestroy removes both the model object and the root. Create relies on Start
 * having run first, because new models are parented to _gobjRoot.
 */
using UnityEngine;

/// <summary>
/// デバッグ用3Dモデル表示コンポーネント
/// </summary>
public class DebugCreateModel : MonoBehaviour {
	
	private GameObject _gobjRoot;
	private SingleModelComponent _modelComponent;
	
	/// <summary>
	/// Character id and motion passed to CreateModel; the cid also names the created object, for
	/// example "Model_2".
	/// </summary>
	public int cid = 2;
	public int motion = 1;
	
	// Use this for initialization
	void Start () {
		_gobjRoot = new GameObject ("ModelRoot");
		_gobjRoot.transform.parent = this.transform;
		_gobjRoot.transform.localPosition = Vector3.zero;
		_gobjRoot.transform.localRotation = Quaternion.identity;
	}
	
	void OnDestroy() {
		if (_modelComponent != null) {
			Destroy (_modelComponent.gameObject);
		}
		if (_gobjRoot != null) {
			Destroy (_gobjRoot);
		}
	}
	
	private void createModel()
	{
		GameObject gobj = new GameObject ("Model_" + cid);
		gobj.transform.parent = _gobjRoot.transform;
		gobj.transform.localPosition = Vector3.zero;
		gobj.transform.localRotation = Quaternion.identity;
		
		_modelComponent = gobj.AddComponent<SingleModelComponent> ();
		// The callback logs whether loading failed and makes the model visible either way.
		_modelComponent.CreateModel (cid, motion, () => {
			Debug.LogWarning("Failed=" + _modelComponent.BlnFailed);
			_modelComponent.SetVisible(true);
		}, false, true);
	}
	
	void OnGUI()
	{
		float x = 0, y = 100, width = 100, height = 50;
		Rect rct = new Rect (x, y, width, height);
		if (OnGUI_Button (ref rct, "モデル読み込み")) {
			this.createModel();
		}
		if (OnGUI_Button (ref rct, "モデル削除")) {
			if(_modelComponent != null){
				// The field is cleared after Destroy, so the other buttons see null and skip
				// rather than touch a destroyed component.
				Destroy(_modelComponent.gameObject);
				_modelComponent = null;
			}
		}
		if (OnGUI_Button (ref rct, "アニメ再生")) {
			if(_modelComponent != null){
				_modelComponent.PlayAnim(82);
			}
		}
		if (OnGUI_Button (ref rct, "アニメ再生\n（こける）")) {
			if(_modelComponent != null){
				// After the rollover animation finishes, the callback starts animation 82 again,
				// so the model returns to the same loop the "play" button uses.
				_modelComponent.PlayRollover(()=>{
					Debug.Log("こけるアニメ終了");
					_modelComponent.PlayAnim(82);
				},0.01f);
			}
		}
		if (OnGUI_Button (ref rct, "アニメ停止")) {
			if(_modelComponent != null){
				_modelComponent.StopAnim();
			}
		}
		if (OnGUI_Button (ref rct, "表示切替")) {
			if(_modelComponent != null){
				_modelComponent.SetVisible(!_modelComponent.BlnVisible);
			}
		}

	}
	
	/// <summary>
	/// Draws a button at proprect and then moves the rect down by its height plus a 5-pixel gap, so
	/// successive calls stack. With y = 100 and height 50, the next button sits at y = 155, then
	/// 210.
	/// </summary>
	private bool OnGUI_Button(ref Rect proprect, string name)
	{
		bool blnResult = GUI.Button (proprect, name);
		proprect.y += proprect.height;
		proprect.y += 5;
		return blnResult;
	}
}

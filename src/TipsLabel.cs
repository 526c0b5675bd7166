/*
 * Loads tip data as JSON from an asset bundle text asset. While started, it shows random tips on a
 * label. Each tip stays for its own display seconds and is then removed from a working copy, so no
 * tip repeats until all have been shown, after which the copy is refilled. An optional callback
 * runs on each change, and the resource pointer is disposed when the object is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TipsLabel : MonoBehaviour {

	private TipsData _customTips;

	private List<TipsDetailData> _customDetails;

	private UILabel lblTips;

	private float _fltTime;

	private int _intTipsIndex;

	private Action _actChange;

	/// <summary>
	/// This starts as true, so nothing shows until SetTipsStart is called.
	/// </summary>
	private bool _blnTipsStop = true;

	private TResourceAutoPtr<AssetBundleResourceObject> _resTxt = new TResourceAutoPtr<AssetBundleResourceObject>();

	public void SetTipsStart() {
		_blnTipsStop = false;
	}

	public void SetTipsStop() {
		_blnTipsStop = true;
	}

	public void SetOnChange(Action act) {
		_actChange = act;
	}

	void Start() {

		setTipsText();

		lblTips = transform.FindChild("LblTips").GetComponent<UILabel>();
		lblTips.text = string.Empty;
	}

	void Update() {

		if (_blnTipsStop) return;

		// Returns until the load callback has set _customTips with at least one tip.
		if(_customTips == null || _customTips.tips.Length == 0)
			return;

		if (_customDetails == null) {

			_customDetails = new List<TipsDetailData>(_customTips.tips);
			_intTipsIndex = new System.Random().Next(_customDetails.Count);
		}

		// The text is set only on the first frame of each tip, when the timer is still zero.
		if(_fltTime == 0) {
			string tips = _customDetails[_intTipsIndex].Message;
			// 改行チェック
			if (StringUtility.CheckLineFeed(tips, 20)) {
				lblTips.text = tips;
			} else {
				lblTips.text = StringUtility.AutomaticLineFeed(tips, 20);
			}
		}

		_fltTime += Time.deltaTime;

		if(_fltTime > _customDetails[_intTipsIndex].Disp_sec) {

			// Removing the shown tip means the next draw comes only from unshown ones. With three
			// tips, three different tips show before the refill, and after the refill the last tip
			// shown can come up again at once.
			_customDetails.RemoveAt(_intTipsIndex);

			if(_customDetails.Count == 0) {
				_customDetails = new List<TipsDetailData>(_customTips.tips);
			}

			_intTipsIndex = new System.Random().Next(_customDetails.Count);
			_fltTime = 0;

			if(_actChange != null) {
				_actChange();
			}
		}
	}

	/// <summary>
	/// Tipsのテキスト情報設定
	/// </summary>
	private void setTipsText() {

		string strData = string.Empty;
		_resTxt.Reset(
			Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(ContentData.FILENAME_TIPS,
			(ResourceObject o) => {
				// On failure, or when the result is not an AssetResourceObject, the pointer is
				// reset and _customTips stays null, so Update never shows a tip.
				if(o.IsFailed()) {
					_resTxt.Reset();
				} else {
					AssetResourceObject assetRes = o as AssetResourceObject;
					if (assetRes!=null) {
						TextAsset txt = assetRes.GetAssetBundle().mainAsset as TextAsset;
						strData = txt.text;
						_customTips = LitJson.JsonMapper.ToObject<TipsData>(strData);
					}else {
						_resTxt.Reset();
					}
				}
			}));
	}

	void OnDestroy() {
		CommonLib.SafeDispose(ref _resTxt);
	}
}

/*
 * Shows a shop dialog that lists every currency pack in CrystalStoreAsset's pack list as a
 * tappable row. initialization sets the DialogBase layout fields and starts a coroutine that
 * builds one BuySelectCrystal row per pack. Each row is wired so a tap passes that row's pack and
 * this dialog to ChargeMoney.BuyCrystal. The coroutine waits for the DialogBase open animation to
 * finish, then places the link block below the last row. A callback set through SetOnDestroy runs
 * when the dialog is destroyed.
 */
using UnityEngine;
using System.Collections;
using Soomla.Store;

public class BuyCrystalDialog : DialogBase
{
	private const string PREFAB_CRYSTAL		= "Prefabs/Menu/BuySelectCrystal";
	private const string ATTENTION			= "購入中にアプリを中断すると、\n購入が正常に行われなくなる場合があります。";

	/// <summary>
	/// Assigned by SetOnDestroy and run from onDestroy; when it is null, nothing runs.
	/// </summary>
	private System.Action			_actOnDestroy = null;
	
	protected override void initialization()
	{
		_intDialogHeight = 600;
		_strTitle 	= "ショップ";
		_strMsg		= string.Empty;
		_strButton1 = BUTTON_CLOSE;
		_enumButtonType = DialogButtonType.Single;
		transform.FindChild("DialogBase/SrvCrystal/LblAttention").GetComponent<UILabel>().text = ATTENTION;
		setCrystal();
		// Gives the scroll panel the dialog panel's depth so the list draws at the dialog's depth.
		// addCrystal sets it again once layout has settled.
		transform.FindChild("DialogBase/SrvCrystal").GetComponent<UIPanel>().depth = transform.FindChild("DialogBase").GetComponent<UIPanel>().depth;
	}
	
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		switch(pos){
		// Only the center position, which is the single close button configured above, is handled;
		// other positions do nothing.
		case DialogButtonPosition.Center:
			CloseDialog();
			break;
		}
	}

	public void SetOnDestroy(System.Action act)
	{
		_actOnDestroy = act;
	}

	protected override void onDestroy()
	{
		if (_actOnDestroy != null)
			_actOnDestroy();
	}
	
	public void OpenURL1()
	{
		Application.OpenURL(AppConstant.URL_CRYSTAL_AGREEMENTS);
	}
	
	public void OpenURL2()
	{
		Application.OpenURL(AppConstant.URL_SHIKIN_KESSAI);
	}
	
	public void OpenURL3()
	{
		Application.OpenURL(AppConstant.URL_TOKUSHOHOU);
	}
	
	/// <summary>
	/// クリスタルをクリックしたイベント
	/// </summary>
	private void clickCrystal(BuySelectCrystal crystal)
	{
		// The pack is read from the row's CustomCur at tap time, which BuySelectCrystal.SetData
		// filled from the same list index.
		ChargeMoney.BuyCrystal(crystal.CustomCur ,this);
	}
	
	/// <summary>
	/// クリスタルの追加
	/// </summary>
	private void setCrystal()
	{
		Transform grid = transform.FindChild("DialogBase/SrvCrystal/GrdCrystal");
		StartCoroutine(addCrystal(grid));
	}
	
	/// <summary>
	/// クリスタルの追加
	/// </summary>
	/// <param name='grid'>
	/// クリスタルのグリッド
	/// </param>
	private IEnumerator addCrystal(Transform grid)
	{
		// Index idx of this list is the pack that BuySelectCrystal.SetData shows in row idx. An
		// empty list builds no rows.
		int itemNum = CrystalStoreAsset.GetCurrencyPacksList().Length;
		
		for (int idx = 0; idx < itemNum; ++idx) {
			addCrystalObject(grid, idx);
		}
		
		Transform rootLink = transform.FindChild("DialogBase/SrvCrystal/RootLink");
		// The link block stays hidden while the rows are being laid out and the dialog animates.
		rootLink.gameObject.SetActive(false);
		
		while(!transform.FindChild("DialogBase").gameObject.animation.isPlaying) yield return null;
		
		// Waits for the open animation to begin. While it plays, the scroll view is reset and the
		// grid repositioned every frame so the rows track the moving layout.
		while(transform.FindChild("DialogBase").gameObject.animation.isPlaying) {
			grid.parent.GetComponent<UIScrollView>().ResetPosition();
			grid.GetComponent<UIGrid>().Reposition();
			yield return null;			
		}
		
		grid.GetComponent<UIGrid>().Reposition();
		
		rootLink.gameObject.SetActive(true);
		// (itemNum - 1) / 2 is integer division. For example, 5 packs give 2 and 6 packs also give
		// 2, so the link sits 2 × cellHeight + 300 below the grid origin. With 0 or 1 packs it
		// sits at 300.
		float height = ((itemNum - 1) / 2) *
			grid.GetComponent<UIGrid>().cellHeight +
			300;
		rootLink.localPosition = new Vector3(0, -height, 0);
		
		grid.parent.GetComponent<UIScrollView>().ResetPosition();
		grid.GetComponent<UIGrid>().Reposition();
		transform.FindChild("DialogBase/SrvCrystal").GetComponent<UIPanel>().depth = transform.FindChild("DialogBase").GetComponent<UIPanel>().depth;
	}
	
	/// <summary>
	/// グリッドに追加
	/// </summary>
	/// <param name='grid'>
	/// クリスタルのグリッド
	/// </param>
	/// <param name='idx'>
	/// クリスタルのインデックス
	/// </param>
	private void addCrystalObject(Transform grid, int idx)
	{
		// Loads the row prefab from Resources and instantiates one copy for each index.
		GameObject obj = Instantiate(Resources.Load(PREFAB_CRYSTAL)) as GameObject;
		
		obj.transform.parent = grid;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		BuySelectCrystal customCrystal = obj.transform.GetComponent<BuySelectCrystal>();

		// The lambda captures this row's own component, so each button reports the pack of the row
		// it belongs to.
		EventDelegate evt = new EventDelegate(() => {
			clickCrystal(customCrystal);
		});
		
		customCrystal.SetData(idx, evt);
	}
}

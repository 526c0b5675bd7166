/*
 * Builds a row of page-indicator points and highlights one. SetInit clones the SprSelection
 * template count times into the grid under GrdSelection, names the clones SprSelection1 to
 * SprSelectionN, lays them out, applies the first selection, and hides the template. SetOn then
 * re-skins every point, and it depends on SetInit having stored the grid and count.
 */
using UnityEngine;

// 必要パーツ数の表示
public class SelectionPoint : MonoBehaviour
{
	private const string	BASE_NAME = "SprSelection";
	
	private int 			_intCount;
	private Transform		_tranGrid;

	public void SetInit(int count, int select)
	{
		_tranGrid 			= transform.FindChild("GrdSelection");
		GameObject objPoint = transform.FindChild(BASE_NAME).gameObject;
		
		// 表示
		objPoint.SetActive(true);		
		// ポイントの配置
		for(int i = 0; i < count ; i ++)
		{
			GameObject obj			= Instantiate(objPoint, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.parent 	= _tranGrid;
			obj.transform.localScale= Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			// Names are 1-based to match the selIdx numbering used by SetOn.
			obj.name 				= BASE_NAME + (i + 1);
		}
		_tranGrid.GetComponent<UIGrid>().Reposition();
		_intCount = count;
		// 最初の選択を取る
		SetOn(select);
		objPoint.SetActive(false);
	}
	
	/*
	 * 指定地点の選択
	 */
	public void SetOn(int selIdx)
	{
		// 全て消す
		for(int i = 0 ; i < _intCount ; i++)
		{
			Transform tranSprite = _tranGrid.FindChild(BASE_NAME + (i + 1));
			if(tranSprite != null) 
			{
				string strImage = "IconSelection";
				// selIdx is 1-based. With count 3 and selIdx 2, SprSelection2 gets
				// IconSelection_On and the others get IconSelection_Off. A selIdx of 0 or above
				// count turns every point off.
				if(selIdx == (i + 1))
				{
					strImage += "_On";
				}
				else
				{
					strImage += "_Off";
				}
				
				tranSprite.GetComponent<UISprite>().spriteName = strImage;
			}
		}
	}
}

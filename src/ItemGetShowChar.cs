/*
 * Shows its object with the costume's image for a costume, and hides it for null.
 */
using UnityEngine;

/// <summary>
/// ガチャで引いた衣装のキャラクター表示（ItemGetShowAnimationのプレハブに付く）
/// </summary>
public class ItemGetShowChar : MonoBehaviour {

	public void SetData(MasterCostumeData item)
	{
		// 衣装以外を引いたとき（null）は表示しない
		gameObject.SetActive(item != null);
		if(item == null)
		{
			return;
		}

		ItemUtility.CreateImage(transform, item);
	}
}

/*
 * Attaches an item image or thumbnail prefab under a given transform. A child with the fixed name
 * is reused when one exists; otherwise the prefab is created from Resources. The item data is
 * pushed into its component on every call, so repeated calls update one child rather than stacking
 * copies.
 */
using UnityEngine;

/// <summary>
/// アイテム系ユーティリティ。
/// </summary>
public class ItemUtility
{
	private const string PREFAB_IMAGE = "Prefabs/Collection/ItemImage";
	private const string PREFAB_THUMBNAIL = "Prefabs/Collection/ItemThumbnail";

	private const string NAME_IMAGE = "gobjImage";
	private const string NAME_THUMB = "gobjThumb";

	/// <summary>
	/// アイテムイメージを生成し、設定する。
	/// </summary>
	/// <returns>アイテムイメージが設定されたTransform</returns>
	/// <param name="tran">Tran.</param>
	/// <param name="item">Item.</param>
	public static Transform CreateImage( Transform tran, BaseMasterItemData item )
	{
		Transform tranChild = tran.FindChild( NAME_IMAGE );
		if( tranChild == null ){
			GameObject obj = Object.Instantiate( Resources.Load( PREFAB_IMAGE ) ) as GameObject;

			// Scale and position are reset after parenting because assigning parent keeps the
			// world placement. The fixed name lets the next FindChild find this object.
			obj.transform.parent = tran;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			obj.name = NAME_IMAGE;

			tranChild = obj.transform;
		}

		tranChild.GetComponent<ItemImage>().SetData( item );

		return tranChild;
	}


	/// <summary>
	/// アイテムサムネを生成し、設定する。
	/// </summary>
	/// <returns>The thumbnail.</returns>
	/// <param name="tran">Tran.</param>
	/// <param name="item">Item.</param>
	public static Transform CreateThumbnail( Transform tran, BaseMasterItemData item )
	{
		// Follows the same reuse-or-create steps as CreateImage under a separate name, so an image
		// and a thumbnail can sit under the same parent.
		Transform tranChild = tran.FindChild( NAME_THUMB );
		if( tranChild == null ){
			GameObject obj = Object.Instantiate( Resources.Load( PREFAB_THUMBNAIL ) ) as GameObject;
			
			obj.transform.parent = tran;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			
			obj.name = NAME_THUMB;
			
			tranChild = obj.transform;
		}
		
		tranChild.GetComponent<ItemThumbnail>().SetData( item );
		
		return tranChild;
	}

}

/*
 * Writes the given text into the child UILabel named "LblDesc".
 */
using UnityEngine;

/// <summary>
/// おすすめ詳細文章.
/// </summary>
public class DetailLabel : MonoBehaviour
{
	public void SetData(string text)
	{
		UILabel lbl = this.transform.FindChild("LblDesc").GetComponent<UILabel>();
		lbl.text = text;
	}
}

/*
 * Fills a side-story panel from a StoryInfo: a character face sprite, the story text and its
 * title, each written to a child found by name and skipped when the child or its component is
 * missing.
 */
using UnityEngine;

public class RankupSideStory : MonoBehaviour
{
	public class StoryInfo
	{
		public StoryInfo(string story, string title, int index )
		{
			m_strStory = story;
			m_strStoryTitle = title;
			m_intCharaIndex = index;
		}

		public string m_strStory = string.Empty;
		public string m_strStoryTitle = string.Empty;
		public int m_intCharaIndex = 0;
	}

	public void SetData( StoryInfo info )
	{
		Transform chara = transform.FindChild("SprChara");
		Transform story = transform.FindChild("LblSideStory");
		Transform storyTitle = transform.FindChild("LblSideStoryTitle");

		var spr = chara != null ? chara.GetComponent<UISprite>() : null;
		if (spr != null)
		{
			// The sprite name is IconFace followed by the index, e.g. index 3 gives IconFace3.
			spr.spriteName = "IconFace" + info.m_intCharaIndex.ToString();
		}

		var lbl = story != null ? story.GetComponent<LabelExtension>() : null;
		if (lbl != null)
		{
			lbl.text = info.m_strStory;
		}

		var title = storyTitle != null ? storyTitle.GetComponent<LabelExtension>() : null;
		if (title != null)
		{
			title.text = info.m_strStoryTitle;
		}
	}
}

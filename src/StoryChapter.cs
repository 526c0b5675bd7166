/*
 * Shows one chapter button in either a story state or a release state by toggling its RootStory
 * and RootRelease children. SetData fills the labels, shows the status sprite for new stories and
 * replaces the click handler. SetReleaseData fills only the labels. Both keep the story so the
 * click handler can read it through _CustomStory.
 */
using UnityEngine;

public class StoryChapter : MonoBehaviour {

	public enum PAGE_TYPE {
		STORY = 0,
		RELEASE
	}

	/// <summary>
	/// Both are found on the first changePage call and cached for later calls.
	/// </summary>
	GameObject _gobjStory;
	GameObject _gobjRelease;

	UserStoryData _customStory;
	public UserStoryData _CustomStory {
		get { return _customStory; }
	}

	public void SetData(UserStoryData story, EventDelegate chapterclick = null) {

		changePage(PAGE_TYPE.STORY);

		UILabel lblChapter = transform.FindChild("LblChapter").GetComponent<UILabel>();
		UILabel lblTitle = transform.FindChild("LblTitle").GetComponent<UILabel>();
		GameObject gobjStatus = transform.FindChild("RootStory/SprStatus").gameObject;

		CustomButton customButton = transform.FindChild("RootStory/SprBack").GetComponent<CustomButton>();

		lblChapter.text = story.MasterStory.IndexTitle;
		lblTitle.text = story.MasterStory.StoryTitle;
		gobjStatus.SetActive(story.isNewStory());

		// Old handlers are cleared first; with a null chapterclick the button is left with no
		// handler.
		customButton.onClick.Clear();
		if (chapterclick != null) {
			customButton.onClick.Add(chapterclick);
		}

		_customStory = story;
	}

	public void SetReleaseData(UserStoryData story) {

		changePage(PAGE_TYPE.RELEASE);

		UILabel lblChapter = transform.FindChild("LblChapter").GetComponent<UILabel>();
		UILabel lblTitle = transform.FindChild("LblTitle").GetComponent<UILabel>();

		lblChapter.text = story.MasterStory.IndexTitle;
		lblTitle.text = story.MasterStory.StoryTitle;

		_customStory = story;
	}

	void changePage(PAGE_TYPE type) {
		if (_gobjStory == null) {
			_gobjStory = transform.FindChild("RootStory").gameObject;
		}
		if (_gobjRelease == null) {
			_gobjRelease = transform.FindChild("RootRelease").gameObject;
		}

		_gobjStory.SetActive(type == PAGE_TYPE.STORY);
		_gobjRelease.SetActive(type == PAGE_TYPE.RELEASE);
	}
}

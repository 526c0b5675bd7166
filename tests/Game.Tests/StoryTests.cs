// A story's end recorded on the server (318, 304, 318) as StoryMain.storyEnd sends it, and a
// line typed to its end.
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests
{
	// StoryMain.storyEnd, storyEndAPI and storyEndAfterApi for a story of the given chapter and selection.
	static bool EndStory(int chapter, int selection)
	{
		if (!DataManager.GetUserFlagData().IsFirstStoryEnd) {
			Backend.Call(done => Connect318UpdateUserFlag.StartConnection(3, 1, done));
			if (!ConnectErrorCheckUtility.Check318Error()) return false;
		}
		Backend.Call(done => Connect304UpdateStoryStatus.StartConnection(chapter, selection, 3, done));
		ContentData.EnumUserFlag flag = ContentData.GetFlagTypeForStory(chapter, selection);
		int value = DataManager.GetUserFlagData().GetNewValueForStory(flag, selection);
		if (value > 0) Backend.Call(done => Connect318UpdateUserFlag.StartConnection((int)flag, value, done));
		StoryUtility.StoryClear();
		return true;
	}

	[Fact]
	public void TheFirstStoryClearSetsTheFlagsAndAReplayOnlyCountsTheClear()
	{
		bool ended = false, cleared = false, firstEnd = false, again = false;
		int storyFlag = 0, firstCount = 0, secondCount = 0;
		int[] sent = null, resent = null;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Storyteller");
			int before = Backend.Server.Requests.Count;
			ended = EndStory(1, 1);
			sent = Backend.Server.Requests.Skip(before).ToArray();
			UserStoryData story = DataManager.GetUserStoryData().GetChapter(1, 1);
			cleared = story.isClearStory();
			firstCount = story.ClearCount;
			firstEnd = DataManager.GetUserFlagData().IsFirstStoryEnd;
			storyFlag = DataManager.GetUserFlagData().GetValue((int)ContentData.EnumUserFlag.SubStoryYurinaClear);
			before = Backend.Server.Requests.Count;
			again = EndStory(1, 1);
			resent = Backend.Server.Requests.Skip(before).ToArray();
			secondCount = DataManager.GetUserStoryData().GetChapter(1, 1).ClearCount;
		});
		Assert.True(ended);
		Assert.Equal(new[] { 318, 304, 318 }, sent);
		Assert.True(cleared);
		Assert.Equal(1, firstCount);
		Assert.True(firstEnd);
		Assert.Equal(1, storyFlag);
		Assert.True(again);
		Assert.Equal(new[] { 304 }, resent);
		Assert.Equal(2, secondCount);
	}

	// A story line whose text ends in a colour tag: the typewriter still reaches the end and calls
	// onFinished (StoryMain.MessageFinish), which shows the next-page marker and the choices.
	[Fact]
	public void ALineEndingInAColourTagFinishesTyping()
	{
		bool finished = false;
		string shown = null;
		Device.Run(Device.NewFolder(), () =>
		{
			GameObject line = new GameObject("LblMessage");
			line.AddComponent<UILabel>().text = "[ff0000]Hi[-]";
			CustomTypewriterEffect writer = line.AddComponent<CustomTypewriterEffect>();
			writer.onFinished.Add(new EventDelegate(() => finished = true));
			EngineHost.RunUntil(() => finished, 60 * 5);
			shown = line.GetComponent<UILabel>().text;
		});
		Assert.True(finished);
		Assert.Equal("[ff0000]Hi[-]", shown);
	}
}

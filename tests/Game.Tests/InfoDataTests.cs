// The info list (data type 112) read from a reply by DataManager.SetUserData, counted as
// Home and MailDialog count it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each Apply feeds a whole reply through DataManager.SetUserData and waits for it, so the
/// assertions after each Apply see that reply's effect on the same UserInfoData object.
/// </summary>
public class InfoDataTests
{
	[Fact]
	public void InfoEntriesOfAReplyAreCountedAsNewUnreadReadAndReceived()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			Apply("{\"data\":[" +
				"{\"type\":112,\"no_info\":1,\"flag_state\":0,\"genre\":2,\"title\":\"Gift\",\"body\":\"A costume\",\"cid\":2,\"pid\":4,\"id_item\":24,\"num\":1,\"delivery_date\":0}," +
				"{\"type\":112,\"no_info\":2,\"flag_state\":1,\"genre\":0,\"title\":\"News\",\"body\":\"Hello\",\"delivery_date\":0}," +
				"{\"type\":112,\"no_info\":3,\"flag_state\":2,\"genre\":0,\"title\":\"Old\",\"body\":\"Read\",\"delivery_date\":0}," +
				"{\"type\":112,\"no_info\":4,\"flag_state\":4,\"genre\":0,\"title\":\"Gone\",\"body\":\"Deleted\",\"delivery_date\":0}]}");
			UserInfoData info = DataManager.GetUserInfoData();
			// The four entries carry flag_state 0, 1, 2 and 4; the list keeps 3, leaving out the
			// entry with flag 4.
			Assert.Equal(3, info.GetList().Count);
			// GetReceiveNum here equals the number of 112 entries in the reply (4), including the
			// one left out of the list.
			Assert.Equal(4, info.GetReceiveNum());
			// Entries 1 and 2 (flag_state 0 and 1) count as unread; entry 3 (flag_state 2) counts
			// as read.
			Assert.Equal(2, info.GetUnreadDataNum());
			Assert.Equal(new[] { 1, 2 }, Sorted(info.GetNoReadInfoList()));
			Assert.Equal(new[] { 3 }, Sorted(info.GetReadInfoList()));
			Assert.Equal(24, info.GetLiveCostume().IdItem);
			UserInfoData gift = null;
			foreach (UserInfoData entry in info.GetList()) if (entry.IdInfo == 1) gift = entry;
			Assert.True(gift.IsNew && gift.IsItemGenre);
			Assert.Equal(24, gift.GetItemBase().IdItem);

			// The next reply (not 318) clears what was new; the entries stay.
			Apply("{\"data\":[{\"type\":112,\"no_info\":2,\"flag_state\":2,\"genre\":0,\"title\":\"News\",\"body\":\"Hello\",\"delivery_date\":0}]}");
			// After the one-entry reply the receive count is 1, while entry 3 from the first reply
			// stays in the list as read.
			Assert.Equal(1, info.GetReceiveNum());
			Assert.Equal(1, info.GetUnreadDataNum());
			Assert.Equal(new[] { 2, 3 }, Sorted(info.GetReadInfoList()));
		});
	}

	// A reply as ConnectionBase hands it on: MiniJSON's dictionary into DataManager.SetUserData.
	static void Apply(string json)
	{
		bool done = false;
		// The setOnDestory callback sets done, and RunUntil waits up to 100 frames for it, failing
		// the test on timeout.
		MonoUtility.setOnDestory(() => done = true);
		MonoUtility.MonoStartCoroutine(DataManager.SetUserData((IDictionary)MiniJSON.Json.Deserialize(json)));
		Assert.True(EngineHost.RunUntil(() => done, 100));
	}

	static int[] Sorted(int[] values)
	{
		var list = new List<int>(values);
		list.Sort();
		return list.ToArray();
	}
}

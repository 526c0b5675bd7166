// 3D models: ModelLoader's stage line-up, ModelComponent/SingleModelComponent bundles through ResourceManager, CollectionModelLoader, BlinkMorphHelper.
using UnityEngine;
using Xunit;
using static PrefabParts;

/// <summary>
/// These tests cover model bundles that the CDN does not serve, so every load ends in failure.
/// </summary>
public class ModelTests
{
	[Fact]
	public void TheStageLineUpPutsTheFavouriteInTheCentreAndModelsMissingFromTheCdnFailCleanly()
	{
		string names = null, positions = null, expected = null;
		bool allFailed = false, baseRequested = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Stage", 2);
			DataManager.GetCharacterEquipmentData().SelectUnitId = 1;	// the unit chosen for the live (Live.liveStart)
			// A song's line-up as its chart gives it: member 1 in the centre (position 1).
			MusicData song = new MusicData { motion_pattern = 1, charactor = new[] {
				new MusicCharactor { cid = 2, position = 3, motion_index = 12 },
				new MusicCharactor { cid = 1, position = 1, motion_index = 11 },
				new MusicCharactor { cid = 3, position = 2, motion_index = 13 } } };
			ModelLoader loader = new ModelLoader();
			loader.Create(song, 2, true);
			Transform root = GameObject.Find("ModelRoot").transform;
			// Children are read in sibling order: the three members, then a LargeModel.
			foreach (Transform model in root)
			{
				names += model.name + " ";
				positions += model.localPosition + " ";
			}
			// The positions of motion pattern 1 for positions 1, 2 and 3.
			expected = new Vector3(0.0f, 0.1062732f, 0.0f) + " " + new Vector3(-2.85f, 0.04757476f, -0.25f) + " " + new Vector3(2.75f, 0.04757476f, -0.27f) + " ";

			// None of the bundles is on the CDN: each model reports its failure.
			baseRequested = ResourceManager.Instance.FindResource("01/00/01_02") != null;
			allFailed = EngineHost.RunUntil(() =>
			{
				// The poll includes inactive children and returns false at the first
				// ModelComponent still without a failure, then requires the SingleModelComponent
				// to have failed too.
				foreach (ModelComponent m in root.GetComponentsInChildren<ModelComponent>(true)) if (!m.BlnFailed) return false;
				return root.GetComponentInChildren<SingleModelComponent>(true).BlnFailed;
			}, 600);
			loader.Dispose();
			// One Step lets the destruction started by Dispose take effect before ModelRoot is
			// looked up.
			EngineHost.Step();
			Assert.Null(GameObject.Find("ModelRoot"));
		});
		Assert.Equal("Model_2 Model_3 Model_1 LargeModel ", names);
		Assert.Equal(expected + new Vector3(0f, 0f, 0f) + " ", positions);
		Assert.True(baseRequested);
		Assert.True(allFailed);
	}

	[Fact]
	public void AFailedCollectionModelShowsTheButtonAgainAndChangingTheMemberBuildsAgain()
	{
		bool failed = false, buttonShown = false, buttonBack = false, requested = false, rebuilt = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Collection");
			DataManager.GetCharacterEquipmentData().SelectUnitId = 1;	// the unit the collection shows
			// With "UI Root" in the scene, the loading prefab's instance is found at "UI
			// Root/RootModelLoading(Clone)".
			new GameObject("UI Root");
			const string loading = "Prefabs/Collection/RootModelLoading";
			foreach (string s in new[] { "SprRing1", "SprRing2" }) Part(loading, s, typeof(UISprite));
			Part(loading, "BtnCharaLoad", typeof(UISprite), typeof(CustomButton));
			CollectionModelLoader collection = new GameObject("CollectionModel").AddComponent<CollectionModelLoader>();
			// One frame lets the loader set up its loading UI before its button is fetched.
			EngineHost.Step();
			GameObject button = GameObject.Find("UI Root/RootModelLoading(Clone)/BtnCharaLoad");
			EventDelegate.Execute(button.GetComponent<CustomButton>().onClick);
			SingleModelComponent first = null;
			// The lambda stores the component in first, so the rebuild can later be told apart
			// from it.
			failed = EngineHost.RunUntil(() => (first = collection.GetComponentInChildren<SingleModelComponent>(true)) != null && first.BlnFailed, 600);
			// A few frames pass after the failure for the load button to be shown again.
			EngineHost.RunFrames(5);
			buttonShown = button.activeSelf;

			collection.IntSelectCharaId = 3;
			collection.CharaChange();
			EngineHost.Step();
			buttonBack = button.activeSelf;
			EventDelegate.Execute(button.GetComponent<CustomButton>().onClick);
			// Right after the tap for member 3, this path must already be registered.
			requested = ResourceManager.Instance.FindResource("00/00/00_03") != null;
			rebuilt = EngineHost.RunUntil(() =>
			{
				SingleModelComponent now = collection.GetComponentInChildren<SingleModelComponent>(true);
				// A rebuild counts only if it is a new SingleModelComponent, not the first one,
				// and it has also failed.
				return now != null && now != first && now.BlnFailed;
			}, 600);
		});
		Assert.True(failed);
		Assert.True(buttonShown);
		Assert.True(buttonBack);
		Assert.True(requested);
		Assert.True(rebuilt);
	}

	[Fact]
	public void ABlinkClosesTheEyeHoldsTheGivenWeightOpensItAndCanBePausedMidway()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			GameObject body = new GameObject("U_Char");
			MMD4MecanimModel model = body.AddComponent<MMD4MecanimModel>();
			BlinkMorphHelper blink = body.AddComponent<BlinkMorphHelper>();
			MMD4MecanimModel.Morph eye = model.GetMorph("まばたき");
			int done = 0;
			float peak = 0f;

			// At 60 frames a second, a speed of 0.05 moves the weight a third a frame: closed (1)
			// after three frames, then the given weight 2, from which the eye opens.
			EngineHost.Step();
			// The callback counts completions. The speed is 0.05 and the held weight is 2.
			blink.SetMorph(() => done++, 0.05f, 2f);
			Assert.True(blink.isAnimating);
			// The peak is tracked, and the wait stops on the first frame the weight drops below
			// it, which is when opening begins. This must happen within 10 frames.
			Assert.True(EngineHost.RunUntil(() => { bool opening = eye.weight < peak; peak = Mathf.Max(peak, eye.weight); return opening; }, 10));
			Assert.InRange(peak, 1.5f, 2f);
			// StopMorph freezes the weight for the 10 frames that follow, and the callback does
			// not run.
			blink.StopMorph();
			float paused = eye.weight;
			EngineHost.RunFrames(10);
			Assert.Equal(paused, eye.weight);
			Assert.Equal(0, done);
			blink.PlayMorph();
			// PlayMorph resumes from the frozen weight. The callback runs once within 30 frames,
			// leaving weight 0 and weight2 1.
			Assert.True(EngineHost.RunUntil(() => done == 1, 30));
			Assert.Equal(0f, eye.weight);
			Assert.Equal(1f, eye.weight2);
			Assert.False(blink.isAnimating);
		});
	}
}

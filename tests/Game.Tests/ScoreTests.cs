// Score rules through ScoreManager as GameManager drives it (_LoadJson, SetScore, retry's Clear).
using UnityEngine;
using Xunit;

public class ScoreTests
{
	// What GameManager._LoadJson sets up; the scene holds the GameManager that ScoreManager asks for.
	static ScoreManager NewScore(int difficulty)
	{
		// Reuses an existing GameManager singleton, so tests that build several managers share
		// one.
		if (Singleton<GameManager>.Instance == null) new GameObject("GameManager").AddComponent<GameManager>();
		ScoreManager score = new ScoreManager();
		score.IntDifficulty = difficulty;
		// Only difficulty 1 gets the tutorial gauge; in the gauge test it reads 100 after both a
		// Miss and an Excellent.
		if (score.IntDifficulty == 1) score.SetTutorialTensionGauge();
		score.IntMaxScore = 10000;
		return score;
	}

	static TrackObject Note(TrackType type, bool voice = false)
	{
		TrackObject obj = new GameObject("Track").AddComponent<TrackObject>();
		obj.TrackData.type = (int)type;
		obj.TrackData.Voice = voice;
		return obj;
	}

	[Fact]
	public void ScoresEachNoteAndJudgementAndARetryStartsFromZero()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			ScoreManager score = NewScore(3);
			score.SetResult(TrackResultType.Excellent, Note(TrackType.Default, true), false, false);	// 100 * 1.3 * 1.3
			score.SetResult(TrackResultType.Great, Note(TrackType.Default), false, false);			// 100 * 1.2
			score.SetResult(TrackResultType.Good, Note(TrackType.LongTap), false, false);				// 125 * 1.0
			score.SetResult(TrackResultType.Excellent, Note(TrackType.Flick), false, false);			// 110 * 1.3
			score.SetResult(TrackResultType.Miss, Note(TrackType.Flick), false, false);				// 0, combo broken
			score.SetResult(TrackResultType.Excellent, Note(TrackType.Default), true, false);			// 130 * 1.7, gauge kept
			// The Miss adds nothing; the sixth call passes true and still scores 130 * 1.7 = 221,
			// for a total of 778.
			Assert.Equal(169 + 120 + 125 + 143 + 0 + 221, score.IntTotalScore);
			// The Good takes the second slot, as the retry below shows, and the three Excellents
			// make the 3 in the last slot.
			Assert.Equal(new[] { 1, 1, 1, 3 }, score.IntScoreResult);
			// The Miss ends the first combo at 4 notes, and only the final Excellent counts toward
			// the current one.
			Assert.Equal(1, score.IntCombCount);
			Assert.Equal(4, score.IntCombCountMax);
			// At difficulty 3 the gauge starts at 50: Excellent +1.25, Great +0.84, Good +0.67,
			// Miss -3.5, and the sixth call's true leaves it unchanged.
			Assert.Equal(50f + 1.25f + 0.84f + 0.67f + 1.25f - 3.5f, score.FltTensionGauge, 3);

			// Retry from the pause dialog: Clear, then a new try of one note.
			score.Clear();
			score.SetResult(TrackResultType.Good, Note(TrackType.Default), false, false);
			Assert.Equal(100, score.IntTotalScore);
			Assert.Equal(new[] { 0, 1, 0, 0 }, score.IntScoreResult);
			Assert.Equal(1, score.IntCombCountMax);
			// Clear puts the gauge back to 50, and one Good adds 0.67.
			Assert.Equal(50.67f, score.FltTensionGauge, 3);
		});
	}

	[Fact]
	public void ComboStepsRaiseTheNoteValueAbove50_100_200_300()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			ScoreManager score = NewScore(2);
			int[] at = { 50, 51, 100, 101, 200, 201, 300, 301 };
			int[] gained = new int[at.Length];
			// before is taken after each note, so gained holds what note n alone added.
			for (int n = 1, before = 0; n <= 301; n++, before = score.IntTotalScore)
			{
				score.SetResult(TrackResultType.Excellent, Note(TrackType.Default), false, false);
				int i = System.Array.IndexOf(at, n);
				if (i >= 0) gained[i] = score.IntTotalScore - before;
			}
			// The note value steps from 100 to 110, 125, 130 and 140 once the combo passes 50,
			// 100, 200 and 300, each times 1.3 for Excellent and rounded down, so 125 * 1.3 =
			// 162.5 gives 162.
			Assert.Equal(new[] { 130, 143, 143, 162, 162, 169, 169, 182 }, gained);
			Assert.Equal(301, score.IntCombCountMax);
		});
	}

	[Fact]
	public void GaugeMovesByDifficultyWithinZeroAndMax()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			// From 50, a Miss costs 3, 3.5, 4 and 5 at difficulties 2 to 5, and a following
			// Excellent adds 1.43, 1.25, 1.12 and 0.84.
			float[] afterMiss = { 100f, 47f, 46.5f, 46f, 45f };
			float[] afterExcellent = { 100f, 48.43f, 47.75f, 47.12f, 45.84f };
			for (int d = 1; d <= 5; d++)
			{
				ScoreManager score = NewScore(d);
				score.SetResult(TrackResultType.Miss, Note(TrackType.Default), false, false);
				Assert.Equal(afterMiss[d - 1], score.FltTensionGauge, 3);
				score.SetResult(TrackResultType.Excellent, Note(TrackType.Default), false, false);
				Assert.Equal(afterExcellent[d - 1], score.FltTensionGauge, 3);
			}

			ScoreManager low = NewScore(5);
			// Eleven Misses at -5 would take 50 down to -5, so reading 0 shows the gauge stops at
			// zero.
			for (int n = 0; n < 11; n++) low.SetResult(TrackResultType.Miss, Note(TrackType.Default), false, false);
			Assert.Equal(0f, low.FltTensionGauge);
			ScoreManager high = NewScore(2);
			// Thirty-six Excellents at +1.43 add 51.48 to the starting 50, enough to set
			// BlnTensionGaugeMax.
			for (int n = 0; n < 36; n++) high.SetResult(TrackResultType.Excellent, Note(TrackType.Default), false, false);
			Assert.True(high.BlnTensionGaugeMax);
		});
	}
}

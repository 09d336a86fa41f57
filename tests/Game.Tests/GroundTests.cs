// The game's classes that need only the engine stand-in: one test a job.
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>
/// Under GameTest, each test starts with EngineLoop reset and PERSISTENT_DATA_PATH on a new temp
/// folder, which is deleted afterwards.
/// </summary>
public class GroundTests : GameTest
{
	[Fact]
	public void BeyondPercentageGrowsWithScoreAndStopsAt99()
	{
		LeadBoardDataManager board = LeadBoardDataManager.instance;
		// 50000 / 4000 = 12.5, rounded up
		Assert.Equal(13, board.GetPercentage(50000));
		// a whole first band (25) and a third of the second (8.3)
		Assert.Equal(34, board.GetPercentage(150000));
		// past the last band a higher score never gives a lower figure
		Assert.True(board.GetPercentage(1200000) >= board.GetPercentage(1199999));
		Assert.Equal(99, board.GetPercentage(50000000));
	}

	[Fact]
	public void SplinePassesThroughItsNodesAndFollowsItsTransform()
	{
		Spline spline = new GameObject("Slope").AddComponent<Spline>();
		SetField(spline, "m_nodes", new[] {
			new Spline.Node { pos = new Vector2(0f, 0f), autoTangent = true },
			new Spline.Node { pos = new Vector2(10f, 10f), autoTangent = true },
			new Spline.Node { pos = new Vector2(20f, 10f), leftTangent = 45f },
		});
		// The nodes span x from 0 to 20, and Length is expected to be that horizontal span, not
		// the length along the curve, which is over 24.
		Assert.Equal(20f, spline.Length);
		// The x values -5 and 30 lie outside 0 to 20, and are expected to clamp to the end nodes'
		// heights, 0 and 10.
		Assert.Equal(0f, spline.GetLocalPos(-5f).y);
		Assert.Equal(10f, spline.GetLocalPos(10f).y);
		Assert.Equal(10f, spline.GetLocalPos(20f).y);
		Assert.Equal(10f, spline.GetLocalPos(30f).y);
		// auto tangents on a straight rise keep it straight
		Assert.Equal(5f, spline.GetLocalPos(5f).y, 4);
		// a manual 45° tangent is scaled by the segment's width: 10 - 0.125 * 10
		Assert.Equal(8.75f, spline.GetLocalPos(15f).y, 4);

		// Moving the object by (100, 50) must shift world positions by the same amount: local (5,
		// 5) becomes (105, 55).
		spline.transform.position = new Vector3(100f, 50f, 0f);
		Vector3 world = spline.GetWorldPos(5f);
		Assert.Equal(105f, world.x, 4);
		Assert.Equal(55f, world.y, 4);
	}

	[Fact]
	public void TranslatorMovesByVelocityPerSecond()
	{
		Translator cloud = new GameObject("Cloud").AddComponent<Translator>();
		cloud.velocity = new Vector3(3f, -1f, 0f);
		// One simulated second at velocity (3, -1, 0) should end near (3, -1); three decimal
		// places allow for rounding across frames.
		EngineLoop.Run(1f);
		Assert.Equal(3f, cloud.transform.position.x, 3);
		Assert.Equal(-1f, cloud.transform.position.y, 3);
	}

	[Fact]
	public void LocManagerSwapsFontsForALanguageAndRestoresThem()
	{
		Func<string, UIFont> font = name => new GameObject(name).AddComponent<UIFont>();
		LocManager.FontSet refs = new LocManager.FontSet { title = font("Title"), header = font("Header"), general = font("General"), button = font("Button"), name = font("Name"), numbers = font("Numbers") };
		UIFont defaultTitle = refs.title.replacement = font("TitleLatin");
		UIFont defaultHeader = refs.header.replacement = font("HeaderLatin");
		UIFont chineseTitle = font("TitleChinese");

		LocManager loc = Make<LocManager>("LocManager");
		loc.fontReferences = refs;
		// The map is keyed "Chinese" while SetLanguage gets "Chinese (PRC)" and IsCurrentLanguage
		// gets "chinese", so the match is expected to ignore the region suffix and the case.
		loc.fontMap = new[] { new LocManager.LanguageFontData { languageName = "Chinese", fontOverrides = new LocManager.FontSet { title = chineseTitle } } };
		loc.gameObject.SetActive(true);

		int changes = 0;
		// Starting from English makes the first SetLanguage a real change; the repeated call must
		// not raise LanguageChanged again, which leaves the count at 1.
		LocalizationManager.CurrentLanguage = "English";
		LocManager.LanguageChanged = () => changes++;
		try
		{
			loc.SetLanguage("Chinese (PRC)");
			loc.SetLanguage("Chinese (PRC)");
			Assert.Equal(1, changes);
			Assert.True(loc.IsCurrentLanguage("chinese"));
			Assert.Same(chineseTitle, refs.title.replacement);
			Assert.Same(defaultHeader, refs.header.replacement);

			// The test expects the default title font back only after a frame has run following
			// Destroy.
			UnityEngine.Object.Destroy(loc.gameObject);
			EngineLoop.Frame();
			Assert.Same(defaultTitle, refs.title.replacement);
		}
		finally
		{
			// Both are statics, so they are put back even when an assertion fails.
			LocalizationManager.CurrentLanguage = "English";
			LocManager.LanguageChanged = null;
		}
	}

	public class Checkpoint
	{
		public int count;
		public float speed;
		public bool reached;
		public LeaderboardSorting sorting;
		public List<int> laps;
		public Vector3 position;
		public Transform target;
	}

	[Fact]
	public void SerialisationRoundTripsValuesAndReferencesThroughJson()
	{
		// Created first because the Transform reference is expected to land in its References, one
		// entry, as asserted at the end.
		new GameObject("SerialisationManager").AddComponent<SerialisationManager>();
		Transform finish = new GameObject("Finish").transform;
		Checkpoint saved = new Checkpoint { count = 3, speed = 2.5f, reached = true, sorting = LeaderboardSorting.Ascending, laps = new List<int> { 4, 5 }, position = new Vector3(1f, 2f, 3f), target = finish };

		// The value goes to a Hashtable, then to JSON text, then back through hashtableFromJson,
		// so every assertion below checks a full text round trip.
		string json = ((Hashtable)SerialisationUtils.Serialise(saved)).toJson();
		Checkpoint loaded = (Checkpoint)SerialisationUtils.Deserialise(typeof(Checkpoint), json.hashtableFromJson());

		Assert.Equal(3, loaded.count);
		Assert.Equal(2.5f, loaded.speed);
		Assert.True(loaded.reached);
		Assert.Equal(LeaderboardSorting.Ascending, loaded.sorting);
		Assert.Equal(new List<int> { 4, 5 }, loaded.laps);
		Assert.Equal(2f, loaded.position.y);
		// the component comes back by its nickname in the manager
		Assert.Same(finish, loaded.target);
		Assert.Single(SerialisationManager.Instance.References);
	}
}

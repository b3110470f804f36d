/*
 * Tests drive a Level1 scene built by LevelScene, with its story played from CSV text, and
 * UnlockManager's purchase, video and progress rules kept in PlayerPrefs. They also cover the lock
 * lists that react to unlock events, and the page's praise voice and particles. Time moves with
 * Host.Wait and Host.Step. Sound and particle output is checked through lines printed to the Host,
 * such as "[audio] play Vo/l1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 16-19: the story, UnlockManager's rules, the unlock events, the praise voice.
public class RulesTests : GameTest
{
	/// <summary>
	/// Builds the Level1 page, view and UI with no tool bar entries; extra adds each test's objects
	/// before any Awake runs.
	/// </summary>
	static LevelScene Level1(Action<LevelScene> extra = null)
	{
		return LevelScene.Build<Level1.LevelPageManager, Level1.GameViewController, Level1.GameUIController>(new string[0], extra);
	}

	static void Clip(string path, float seconds)
	{
		// Registers a mono clip whose sample count is seconds times 44100 at 44100 Hz; for example
		// 2f gives 88200 samples, a 2 s clip.
		Host.RegisterAsset(path, AudioClip.Create(path, (int)(seconds * 44100), 1, 44100, false));
	}

	[Fact]
	public void StoryTellsLinesWaitsForTheInteractionAndSkipsAll()
	{
		// A spreadsheet export: BOM, CRLF, quoted cells, missing and empty cells, a row of empties.
		string csv = "\uFEFFrole,direction,animation,endAnimation,interaction,filePath,text,delay,soundEffects\r\n" +
			"Doctor,Left,talk,,,Vo/l1,\"Hello, kids\"\r\n" +
			",,,,,,,,\r\n" +
			"Nurse, Right ,talk,,Bag,Vo/l2,Tap the bag,,\r\n" +
			"Doctor,Left,wave,,,Vo/l3,\"Say \"\"hi\"\"\",0.2,SFX/ding:3\r\n" +
			"Doctor,Left,talk,,,Vo/l4,Never heard\r\n";
		// Only Vo/l2 and Vo/l3 get 2 s clips. The Nurse line's interaction appears only after its
		// clip ends, and l3 is still playing when skip is tapped.
		Clip("Vo/l2", 2f);
		Clip("Vo/l3", 2f);
		Level2.LevelFinishStory story = null;
		GameObject bag = null, skip = null;
		LevelScene s = Level1(sc => {
			story = sc.Story<Level2.LevelFinishStory>("FinishStory", csv, "talk", "wave");
			// The head icon starts at x 100, so the test can see it set to -100 for a Left speaker
			// and to 100 for a Right one.
			sc.bottomText.headIcon.transform.localPosition = new Vector3(100, 0, 0);
			bag = new GameObject("Bag");
			bag.transform.position = new Vector3(3, 2, 0);
			bag.AddComponent<CircleCollider2D>().isTrigger = true;
			bag.AddComponent<SpriteTouch>();
			skip = LevelScene.UI("SkipBtn", sc.canvas.transform);
			skip.AddComponent<Button>().onClick.AddListener(() => story.SkipAll());
		});
		BottomText bar = s.bottomText;
		Transform hand = s.canvas.GetComponent<BaseGameUIController>().handClickTip;
		bool ended = false;
		story.OnStoryEnd += () => ended = true;
		Host.Step();
		// The Bag named in the interaction column is already hidden after the first frame, before
		// StartStory.
		Assert.False(bag.activeSelf);

		story.StartStory();
		Host.Wait(0.5f);
		Assert.True(Printed("[audio] play Vo/l1"));
		Assert.Equal("Hello, kids", bar.text.text);
		Assert.Equal(-100f, bar.headIcon.transform.localPosition.x);
		Assert.Equal("Portraits/Doctor", bar.headIcon.sprite.name);
		Assert.True(bar.headIcon.gameObject.activeSelf);
		Assert.True(bar.nextButton.gameObject.activeSelf);

		// Next hides the text and head at once. The all-empty row yields no line, so the next
		// audio played is Vo/l2.
		Host.Click(bar.nextButton.gameObject);
		Assert.False(bar.text.gameObject.activeSelf || bar.headIcon.gameObject.activeSelf);
		Host.Wait(0.3f);
		Assert.True(Printed("[audio] play Vo/l2"));
		Assert.Equal("Tap the bag", bar.text.text);
		Assert.Equal(100f, bar.headIcon.transform.localPosition.x);
		Assert.Equal("Portraits/Nurse", bar.headIcon.sprite.name);
		Assert.False(bag.activeSelf);
		// The bag stays hidden while the 2 s clip plays; at 2.3 s it is shown with the hand tip
		// moved onto it, and no next button is offered.
		Host.Wait(2f);
		// After the clip the object shows with the hand on it; no next, the tap moves on.
		Assert.True(bag.activeSelf);
		Assert.True(hand.gameObject.activeSelf);
		Assert.Equal(bag.transform.position, hand.position);
		Assert.False(bar.nextButton.gameObject.activeSelf);
		Assert.False(bar.text.gameObject.activeSelf);

		// Tapping the bag plays UI/button, hides the bag and the hand, and within 0.5 s the next
		// line shows with its doubled quotes unescaped.
		Host.Click(bag);
		Assert.True(Printed("[audio] play UI/button"));
		Assert.False(bag.activeSelf);
		Assert.False(hand.gameObject.activeSelf);
		Host.Wait(0.5f);
		Assert.True(Printed("[audio] play Vo/l3"));
		Assert.Equal("Say \"hi\"", bar.text.text);

		// SkipAll ends the story at once and stops the current clip. Neither the delayed SFX/ding
		// nor the last line plays within the next 4 s.
		Host.Click(skip);
		Assert.True(ended);
		Assert.True(Printed("[audio] stop Vo/l3"));
		Assert.False(skip.activeSelf);
		Assert.False(bar.text.gameObject.activeSelf);
		Host.Wait(4f);
		Assert.False(Printed("[audio] play SFX/ding"));
		Assert.False(Printed("[audio] play Vo/l4"));
		NoErrors();
	}

	/// <summary>
	/// Adds the component with a "Lock" child and sets iapShopType; T must be ToolIconButton or
	/// SpriteTouchLock.
	/// </summary>
	static T Locked<T>(string name, Transform parent, IapPopUp.IapShopType type) where T : Component
	{
		T c = Add<T>(name, parent);
		new GameObject("Lock").transform.SetParent(c.transform, false);
		ToolIconButton icon = c as ToolIconButton;
		if (icon != null)
			icon.iapShopType = type;
		else
			(c as SpriteTouchLock).iapShopType = type;
		return c;
	}

	/// <summary>
	/// True while the Lock child is active, that is while the item still shows as locked.
	/// </summary>
	static bool Shut(Component c)
	{
		return c.transform.Find("Lock").gameObject.activeSelf;
	}

	[Fact]
	public void PurchaseFlagsCombine()
	{
		UnlockManager u = UnlockManager.instance;
		ToolIconButton deco = Locked<ToolIconButton>("Deco", null, IapPopUp.IapShopType.Full_Decora);
		ToolIconButton lvl = Locked<ToolIconButton>("Lvl", null, IapPopUp.IapShopType.Full_Level);
		SpriteTouchLock sprite = Locked<SpriteTouchLock>("Sprite", null, IapPopUp.IapShopType.Full_Level);
		BaseTool tool = Add<BaseTool>("Tool");
		Assert.False(u.GetUnlockAllContent() || u.GetUnlockAllLevel() || u.GetUnlockFullVersion());
		Assert.False(u.GetSideIconUnlockStatus(deco) || u.GetToolUnlockStatus(tool) || u.GetMapSceneUnlockStatus("Level3"));

		// The content pack opens only Full_Decora icons: the Full_Level icon, the Full_Level
		// sprite, the tool and the map stay shut, and the map level stays 1.
		u.SaveUnlockAllContent();
		Assert.True(u.GetUnlockAllContent());
		Assert.True(u.GetSideIconUnlockStatus(deco));
		Assert.False(u.GetSideIconUnlockStatus(lvl));
		Assert.False(u.GetSpriteUnlockStatus(sprite));
		Assert.False(u.GetToolUnlockStatus(tool));
		Assert.False(u.GetUnlockAllLevel() || u.GetMapSceneUnlockStatus("Level3"));
		Assert.Equal(1, u.GetUnlockMapLevel());

		// The levels pack opens the Full_Level items, the tool and every map scene, and raises the
		// map level to 6.
		u.SaveUnlockAllLevel();
		Assert.True(u.GetUnlockAllLevel());
		Assert.True(u.GetMapSceneUnlockStatus("Level3"));
		Assert.True(u.GetSideIconUnlockStatus(lvl) && u.GetSpriteUnlockStatus(sprite) && u.GetToolUnlockStatus(tool));
		Assert.Equal(6, u.GetUnlockMapLevel());
		// Both packs make the full version only with the ads removed, which nothing paid for here.
		Assert.False(u.GetUnlockFullVersion());

		// With every flag cleared, saving the full version alone turns both packs and all items
		// on.
		PlayerPrefs.DeleteAll();
		u.SaveUnlockFullVersion();
		Assert.True(u.GetUnlockFullVersion() && u.GetUnlockAllContent() && u.GetUnlockAllLevel());
		Assert.True(u.GetSideIconUnlockStatus(lvl) && u.GetSpriteUnlockStatus(sprite) && u.GetToolUnlockStatus(tool));
		Assert.True(u.GetMapSceneUnlockStatus("Level5"));
		Assert.Equal(6, u.GetUnlockMapLevel());
	}

	[Fact]
	public void VideoUnlocksLastADay()
	{
		UnlockManager u = UnlockManager.instance;
		ToolIconButton icon = Add<ToolIconButton>("Icon");
		icon.id = "v_icon";
		SpriteTouchLock sprite = Add<SpriteTouchLock>("Sprite");
		sprite.id = "v_sprite";
		BaseTool tool = Add<BaseTool>("Tool");
		tool.id = "v_tool";
		Func<bool>[] open = new Func<bool>[] { () => u.GetSideIconUnlockStatus(icon),
			() => u.GetSpriteUnlockStatus(sprite), () => u.GetToolUnlockStatus(tool), () => u.GetIDUnlockStatus("v_id") };
		Assert.All(open, f => Assert.False(f()));

		// Each save stores a timestamp under the item's id. The item stays open while that time is
		// under a day old: 25 hours ago shuts it, 23 hours reopens it.
		u.SaveSideIconUnlock(icon);
		u.SaveSpriteIconUnlock(sprite);
		u.SaveToolUnlock(tool);
		u.SaveById("v_id");
		Assert.All(open, f => Assert.True(f()));

		string old = DateTime.Now.AddHours(-25).Ticks.ToString();
		foreach (string id in new string[] { "v_icon", "v_sprite", "v_tool", "v_id" })
			PlayerPrefs.SetString(id, old);
		Assert.All(open, f => Assert.False(f()));
		PlayerPrefs.SetString("v_id", DateTime.Now.AddHours(-23).Ticks.ToString());
		Assert.True(u.GetIDUnlockStatus("v_id"));

		// No id: nothing is stored, nothing opens.
		ToolIconButton bare = Add<ToolIconButton>("Bare");
		u.SaveSideIconUnlock(bare);
		u.SaveById("");
		Assert.False(u.GetSideIconUnlockStatus(bare));
		Assert.False(PlayerPrefs.HasKey(""));
	}

	[Fact]
	public void ProgressRateUsResetAndCompletionCount()
	{
		UnlockManager u = UnlockManager.instance;
		u.SetMapLevel(3);
		// SetMapLevel only raises the level, so 3 then 2 keeps 3. SaveMapSceneUnlocked opens that
		// one scene only.
		u.SetMapLevel(2);
		Assert.Equal(3, u.GetUnlockMapLevel());
		u.SaveMapSceneUnlocked("Level4");
		Assert.True(u.GetMapSceneUnlockStatus("Level4"));
		Assert.False(u.GetMapSceneUnlockStatus("Level5"));
		UnlockManager.currentLv = 4;
		u.SaveCurrentlv();
		UnlockManager.currentLv = 9;
		// Init reloads the saved current level, so the 4 stored by SaveCurrentlv replaces the 9
		// set in memory.
		u.Init();
		Assert.Equal(4, UnlockManager.currentLv);

		// Resetting the map keeps purchases, video unlocks, rate-us and the count.
		u.SaveRateused();
		u.SaveLvCompleteCount();
		u.SaveUnlockAllContent();
		u.SaveById("v_id");
		u.ResetMapLevel();
		// The reset puts the map level, currentLv and the "CurrentLv" pref back to 1. The
		// completion count goes from 1 to 0 only through its own reset.
		Assert.Equal(1, u.GetUnlockMapLevel());
		Assert.Equal(1, UnlockManager.currentLv);
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentLv", 0));
		Assert.True(u.GetUnlockAllContent() && u.GetIDUnlockStatus("v_id") && u.GetRateused());
		Assert.Equal(1, u.GetLvCompleteCount());
		u.ResetLvCompleteCount();
		Assert.Equal(0, u.GetLvCompleteCount());
	}

	[Fact]
	public void PurchaseEventsUnlockListsAndLevelPage()
	{
		ToolIconButton pageDeco = null, pageLvl = null, listed = null;
		SpriteTouchLock pageSprite = null, listedSprite = null;
		Level1(sc => {
			Transform bar = LevelScene.UI("DecoBar", sc.canvas.transform).transform;
			pageDeco = Locked<ToolIconButton>("Deco", bar, IapPopUp.IapShopType.Full_Decora);
			pageLvl = Locked<ToolIconButton>("LvlIcon", bar, IapPopUp.IapShopType.Full_Level);
			// Dress is parented to nothing, so only the page reaches it, not a list.
			pageSprite = Locked<SpriteTouchLock>("Dress", null, IapPopUp.IapShopType.Full_Decora);
			Transform icons = Add<UnlockToolIconList>("ToolIcons").transform;
			listed = Locked<ToolIconButton>("Icon", icons, IapPopUp.IapShopType.Full_Level);
			Transform sprites = Add<UnlockSpriteLockList>("Sprites").transform;
			listedSprite = Locked<SpriteTouchLock>("Veil", sprites, IapPopUp.IapShopType.Full_Decora);
		});
		Host.Step();
		Assert.True(Shut(pageDeco) && Shut(pageLvl) && Shut(pageSprite) && Shut(listed) && Shut(listedSprite));

		// The levels pack: the page opens what it covers, the sprite list all of its own.
		UnlockManager.instance.SaveUnlockAllLevel();
		Messenger.DispatchEvent(GameManager.EVENT_UNLOCK_LEVEL);
		// On the level event the Full_Level icon on the page opens, but the Full_Level icon in the
		// tool icon list stays shut until the content event.
		Assert.False(Shut(pageLvl));
		Assert.False(Shut(listedSprite));
		Assert.True(Shut(pageDeco) && Shut(pageSprite) && Shut(listed));

		UnlockManager.instance.SaveUnlockAllContent();
		Messenger.DispatchEvent(GameManager.EVENT_UNLOCK_CONTENT);
		Assert.False(Shut(pageDeco) || Shut(pageSprite) || Shut(listed));
		NoErrors();
	}

	[Fact]
	public void PraiseEveryThirdCallNeverTwiceRunningAndParticlesAtAPlace()
	{
		Level1();
		Host.Step();
		GamePageManager page = GamePageManager.gamePageInstance;
		page.SetSounds(new string[] { "Vo/a", "Vo/b" });
		List<string> heard = new List<string>();
		// Across 30 calls a voice plays only on calls 0, 3, 6 and so on, ten in all. With two
		// clips and no repeats in a row, they alternate.
		for (int i = 0; i < 30; i++) {
			int before = Host.Lines.Count;
			page.PlayRandomSound();
			List<string> played = Host.Lines.Skip(before).Where(l => l.StartsWith("[audio] play Vo/")).ToList();
			Assert.Equal(i % 3 == 0 ? 1 : 0, played.Count);
			heard.AddRange(played);
		}
		for (int i = 1; i < heard.Count; i++)
			Assert.NotEqual(heard[i - 1], heard[i]);

		// The small particle is moved to the given point before it plays, and the UI/shiny sound
		// goes with it.
		page.PlayQuanpingsmallParticleAt(new Vector3(2, 3, 0));
		Assert.True(Printed("[particle] play tool_small"));
		Assert.Equal(new Vector3(2, 3, 0), page.quanpingsmallParticle.transform.position);
		Assert.True(Printed("[audio] play UI/shiny"));

		Host.Lines.Clear();
		page.PlayQuanpingRandomBigParticleAt(new Vector3(-4, 1, 0), false);
		// Exactly one of the big random particles plays. Its name is cut from the printed line to
		// find the object and check that it was moved to (-4, 1). With false, no shiny sound
		// plays.
		string line = Assert.Single(Host.Lines, l => l.StartsWith("[particle] play bigRandomParticle"));
		Assert.Equal(new Vector3(-4, 1, 0), Host.Find(line.Substring("[particle] play ".Length)).transform.position);
		Assert.False(Printed("[audio] play UI/shiny"));
		NoErrors();
	}
}

/*
 * Builds the Level 3 scene inside LevelScene.Build's callback: bone slots, two droppers, fan and
 * ring touchables, the clip tool and two gem picker bars. The pieces are stored in fields so the
 * tests can drag to their targets and then check slot alpha, positions and display indices.
 * StartLevel builds the scene, steps once and tells the opening story. The first test then plays
 * the base clip and droppers, the fan and ring, the sander and both gem pickers in that order,
 * then tells the finish story. The second test checks that a repeated base tap and a repeated
 * sander rub each take effect once, by counting lines in Host.Lines.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Bone2D;
using Level3;
using Xunit;

// Level 3 (jewellery): the ring base's clip and droppers, the fan and the ring, the sander and the
// two gem pickers, between the start and the finish story.
public class Level3Tests : GameTest
{
	const string Head = "role,direction,animation,endAnimation,interaction,filePath,text,delay,soundEffects\n";

	/// <summary>
	/// s is set inside the build callback as well as from Build's return value, because Bar reads
	/// s.canvas while that callback is still running.
	/// </summary>
	LevelScene s;
	GameViewController view;
	CollisionTriggerTool clip;
	SpriteDrag dropper1, dropper2;
	/// <summary>
	/// The clip, drop, fan, sander and gem targets are captured during Build so the tests can drag
	/// to their positions.
	/// </summary>
	Collider2D clip1, clip2, drop1, drop2, fanTarget, sanderTarget, gem1Target, gem2Target;
	Slot gold3, silver3, gold2, latch1, dust, bigGem, smallGem;
	Transform[] bars;

	static Slot NewSlot(string name, Transform parent, float x, float y, float alpha, int displays = 0)
	{
		// Alpha sets the slot colour's a. displays adds that many children named gem0, gem1 and so
		// on. For example, BigGem with 3 accepts display indices 0 to 2, and picking item 2 leaves
		// child 2 active.
		Slot slot = LevelScene.Go(name, parent, x, y).AddComponent<Slot>();
		slot.color = new Color(1, 1, 1, alpha);
		for (int i = 0; i < displays; i++)
			LevelScene.Go("gem" + i, slot.transform, 0, 0);
		return slot;
	}

	// A dropper off screen on the right: pliers armature with the clip's target and its water slot.
	static SpriteDrag Dropper(string name, float y, Collider2D drop, UnityAction<GameObject, GameObject> hover, out Collider2D clipTarget)
	{
		// Starts at x 8 with its collider disabled. ClipAndDrop checks that the collider is
		// enabled after the clip lands, and the second test checks that dropper 1 has moved to x
		// 2.
		GameObject go = LevelScene.Go(name, null, 8, y);
		SpriteDrag drag = go.AddComponent<SpriteDrag>();
		go.AddComponent<CircleCollider2D>().enabled = false;
		SpriteDragHoverListener listener = go.AddComponent<SpriteDragHoverListener>();
		listener.specifiedTargets = new Collider2D[] { drop };
		listener.onHover.AddListener(hover);
		Armature pliers = LevelScene.Go("pliers", go.transform, 0, 0).AddComponent<Armature>();
		// The pliers' two animations, work and standby2, each last 1 s.
		pliers.anims = new string[] { "work", "standby2" };
		pliers.animLengths = new float[] { 1f, 1f };
		NewSlot("goldwater1", LevelScene.Go("slots", pliers.transform, 0, 0).transform, 0, 0, 1);
		clipTarget = LevelScene.Target("Clip", pliers.transform, 0, 0);
		// The particle is named water_ plus the dropper's name, which is the log line ClipAndDrop
		// expects.
		LevelScene.Go("water_" + name, go.transform, 0, 0).AddComponent<ParticleSystem>();
		return drag;
	}

	static ParticleSystem Particle(string name)
	{
		return new GameObject(name).AddComponent<ParticleSystem>();
	}

	static SpriteTouch Touchable(string name, float x, float y)
	{
		GameObject go = LevelScene.Go(name, null, x, y);
		// The view reads the Armature back with GetComponent, so fanArm and ringArm are the same
		// objects as their touches.
		go.AddComponent<Armature>();
		SpriteTouch touch = go.AddComponent<SpriteTouch>();
		touch.touchEnable = false;
		return touch;
	}

	// A picker bar: three items (each with its "Icon") and the "Confirm" button.
	Transform Bar(string name, Action<GameObject> pick, UnityAction confirm)
	{
		Transform bar = LevelScene.UI(name, s.canvas.transform).transform;
		// Items are created before Confirm, so GetChild(item) in Pick selects Item0 to Item2. Each
		// lambda captures its own loop-local item.
		for (int i = 0; i < 3; i++) {
			Button item = LevelScene.UI("Item" + i, bar).AddComponent<Button>();
			LevelScene.UI("Icon", item.transform).AddComponent<Image>();
			item.onClick.AddListener(() => pick(item.gameObject));
		}
		LevelScene.UI("Confirm", bar).AddComponent<Button>().onClick.AddListener(confirm);
		return bar;
	}

	void Wire(string tool, int i, Collider2D target, UnityAction<CollisionTriggerTool> hover)
	{
		CollisionTriggerTool t = s.tools[tool];
		// With i from 1 to 4, the tools sit at x -2, 0, 2 and 4 along y -4, and BaseTool takes x
		// -4. clickTool is off so these tools work by dragging.
		t.transform.localPosition = new Vector3(-4 + 2 * i, -4, 0);
		t.GetComponent<UIToolCompleteCheck>().clickTool = false;
		t.colliders = new Collider2D[] { target };
		t.onHover.AddListener(hover);
	}

	// The level scene as its inspector would set it up; the tool bar's tools, targets and pickers
	// wired to the view.
	void Build(string finishCsv)
	{
		s = LevelScene.Build<LevelPageManager, GameViewController, Level3.GameUIController>(
			new string[] { "BaseTool", "FanTool", "SanderTool", "Gem1Tool", "Gem2Tool" }, sc => {
			s = sc;
			view = sc.View<GameViewController>();
			GameViewController v = view;
			// Rows leave the role column empty. The start story plays 48 and then 49.
			v.startStory = sc.Story<LevelStartStory>("StartStory", Head + ",Left,48,,,Vo/48,Look,,\n,Right,49,,,Vo/49,A ring,,\n", "48", "49");
			// The finish CSV comes from the caller. The second test passes only the header.
			v.finishStory = sc.Story<LevelFinishStory>("FinishStory", finishCsv, "62_1", "62_2");
			// The finish story object stays inactive until the test tells it.
			v.finishStory.gameObject.SetActive(false);

			Transform baseArm = LevelScene.Go("baseArm", null, 0, 0).transform;
			v.baseArm = baseArm;
			Transform slots = LevelScene.Go("slots", baseArm, 0, 0).transform;
			// goldwater3 and silverwater3 start fully transparent and are expected to become
			// opaque after their drops. goldwater2 and latch1 start opaque and are later cleared.
			gold3 = NewSlot("goldwater3", slots, -1, 0, 0);
			silver3 = NewSlot("silverwater3", slots, 1, 0, 0);
			gold2 = NewSlot("goldwater2", slots, 0, 0, 1);
			NewSlot("silverwater2", slots, 0, 0, 1);
			latch1 = NewSlot("latch1", slots, 0, 0, 1);
			NewSlot("latch12", slots, 0, 0, 1);
			drop1 = LevelScene.Target("Drop", gold3.transform, 0, 0);
			drop2 = LevelScene.Target("Drop", silver3.transform, 0, 0);
			dropper1 = v.DragTool1 = Dropper("DragTool1", 3, drop1, v.OnDragToolHover1, out clip1);
			dropper2 = v.DragTool2 = Dropper("DragTool2", -3, drop2, v.OnDragToolHover2, out clip2);
			v.dragToolPos = LevelScene.Go("dragToolPos", null, -1, 1.5f).transform;
			v.dragToolPos2 = LevelScene.Go("dragToolPos2", null, 1, 1.5f).transform;

			v.fanTouch = Touchable("fanArm", 0, 4);
			v.fanArm = v.fanTouch.GetComponent<Armature>();
			v.ringTouch = Touchable("ringArm", 0, -1);
			v.ringArm = v.ringTouch.GetComponent<Armature>();
			// The ring base starts at x -12. After the first ring tap the test expects it at 0 and
			// baseArm at 12, both 12 units along.
			v.ringBase = LevelScene.Go("ringBase", null, -12, 0).transform;
			bigGem = v.BigGemSlot = NewSlot("BigGem", null, 0, 1, 1, 3);
			smallGem = v.SmallGemSlot = NewSlot("SmallGem", null, 0, -1, 1, 3);
			dust = NewSlot("dust", null, 0, -2, 1);
			v.Diamond = LevelScene.Go("Diamond", null, 0, 0).AddComponent<SpriteRenderer>();
			v.Diamond.gameObject.SetActive(false);
			v.flish = Particle("flish");
			v.heart = Particle("heart");
			v.diamondParticle = Particle("diamondParticle");

			GameObject c = LevelScene.UI("ClipTool", sc.canvas.transform);
			c.transform.localPosition = new Vector3(-4, -2, 0);
			// The clip tool starts at scale zero, grows to one after the base tap and shrinks
			// again after the second drop. Its targets are the two pliers' clip colliders.
			c.transform.localScale = Vector3.zero;
			c.AddComponent<UGUIDrag>();
			c.AddComponent<UIToolCompleteCheck>();
			clip = v.ClipTool = c.AddComponent<CollisionTriggerTool>();
			clip.colliders = new Collider2D[] { clip1, clip2 };
			clip.onHover.AddListener(v.OnTool6ClipHover);

			sc.tools["BaseTool"].transform.localPosition = new Vector3(-4, -4, 0);
			sc.tools["BaseTool"].onClick.AddListener(v.OnTool1BaseClick);
			Wire("FanTool", 1, fanTarget = LevelScene.Target("FanTarget", null, -3, 0), v.OnTool2FanHover);
			sanderTarget = LevelScene.Target("SanderTarget", dust.transform, 0, 0);
			((BoxCollider2D)sanderTarget).size = new Vector2(5, 5);
			Wire("SanderTool", 2, sanderTarget, v.OnTool3SanderHover);
			Wire("Gem1Tool", 3, gem1Target = LevelScene.Target("Gem1Target", null, -3, 2), v.OnTool4Gem1Hover);
			Wire("Gem2Tool", 4, gem2Target = LevelScene.Target("Gem2Target", null, 3, 2), v.OnTool5Gem2Hover);
			// Both bars go to the UI controller as secondBars. Pick expects a bar to be shown
			// after its gem tool lands and hidden after Confirm.
			bars = new Transform[] { Bar("GemBar1", v.OnChangeGem1, v.OnGem1Confirmed), Bar("GemBar2", v.OnChangeGem2, v.OnGem2Confirmed) };
			sc.canvas.GetComponent<Level3.GameUIController>().secondBars = bars;
		});
		Host.RegisterPrefab("PresentPopup", () => new GameObject("PresentPopup", typeof(RectTransform)).AddComponent<PresentPopupController>().gameObject);
		// Level3 is recorded as unlocked so the level starts without a lock.
		UnlockManager.instance.SaveMapSceneUnlocked("Level3");
	}

	// The level starts and its opening story is told; the tool bar is in.
	void StartLevel(string finishCsv)
	{
		Build(finishCsv);
		Host.Step();
		// RopeSwing plays after a single step, before the story is told.
		Assert.True(Printed("[audio] play UI/RopeSwing"));
		s.TellStory(view.startStory);
		Host.Wait(0.6f);
		Assert.True(s.tools["BaseTool"].gameObject.activeInHierarchy);
	}

	static int Count(string line)
	{
		// Counts exact matches in Host.Lines, so repeats can be told apart where Printed only
		// shows presence.
		return Host.Lines.Count(l => l == line);
	}

	static bool Done(CollisionTriggerTool tool)
	{
		return tool.transform.Find("Done").gameObject.activeSelf;
	}

	// The clip onto the dropper's pliers, then the dropper onto its water slot.
	void ClipAndDrop(Collider2D clipTarget, SpriteDrag dropper, Collider2D drop)
	{
		// The dropper's collider is expected to be enabled 2.5 s after the clip lands. 7 s after
		// the drop, the water has played and the dropper is inactive.
		Host.Drag(clip.gameObject, clipTarget.transform.position);
		Host.Wait(2.5f);
		Assert.True(dropper.GetComponent<CircleCollider2D>().enabled);
		Host.Drag(dropper.gameObject, drop.transform.position);
		Host.Wait(7f);
		Assert.True(Printed("[particle] play water_" + dropper.name));
		Assert.False(dropper.gameObject.activeSelf);
	}

	void Pick(CollisionTriggerTool tool, Collider2D target, Transform bar, int item)
	{
		// Drag, wait 0.5 s, pick the item, wait 1.2 s, then confirm. The bar has to be visible
		// before the pick and hidden after Confirm.
		Host.Drag(tool.gameObject, target.transform.position);
		Host.Wait(0.5f);
		Assert.True(bar.gameObject.activeSelf);
		Host.Click(bar.GetChild(item).gameObject);
		Host.Wait(1.2f);
		Host.Click(bar.Find("Confirm").gameObject);
		Assert.False(bar.gameObject.activeSelf);
		Assert.True(Done(tool));
	}

	[Fact]
	public void Level3PlaysThroughFromStartStoryToLevelComplete()
	{
		StartLevel(Head + ",Left,62_1,,,Vo/62,Shiny,,\n,Right,62_2,,,Vo/63,Love,,\n");
		// "48" bursts the heart, "49" changes the music once; the story removes itself.
		Assert.True(Printed("[particle] play heart"));
		Assert.Equal(1, Count("[audio] play BGM/BGM_LV5game_story2"));
		// Compares with Unity's == operator, so a destroyed story counts as null.
		Assert.True(view.startStory == null);
		view.heart.Stop(); // the burst is over

		Host.Click(s.tools["BaseTool"].gameObject);
		Host.Wait(2.5f);
		Assert.True(Printed("[audio] play Vo/53"));
		Assert.Equal(Vector3.zero, s.tools["BaseTool"].transform.localScale);
		Assert.Equal(Vector3.one, clip.transform.localScale);
		ClipAndDrop(clip1, dropper1, drop1);
		Assert.Equal(1f, gold3.color.a, 3);
		ClipAndDrop(clip2, dropper2, drop2);
		Assert.Equal(1f, silver3.color.a, 3);
		Assert.Equal(Vector3.zero, clip.transform.localScale);
		Assert.Equal(Vector3.one, s.tools["BaseTool"].transform.localScale);
		Assert.True(Done(s.tools["BaseTool"]));

		// The fan: three taps drain the level-2 water, then it leaves for the ring.
		Host.Drag(s.tools["FanTool"].gameObject, fanTarget.transform.position);
		Host.Wait(2f);
		// Three rounds of two quick taps produce three drop sounds, and the fan arm is gone 0.6 s
		// after the last round.
		for (int i = 0; i < 3; i++) {
			Host.Click(view.fanTouch.gameObject);
			Host.Click(view.fanTouch.gameObject);
			Host.Wait(0.7f);
		}
		Assert.Equal(3, Count("[audio] play drop"));
		Host.Wait(0.6f);
		Assert.False(view.fanArm.gameObject.activeSelf);
		// The fan clears goldwater2 but leaves goldwater3 opaque, until the first ring tap clears
		// it too.
		Assert.Equal(0f, gold2.color.a, 3);
		Assert.Equal(1f, gold3.color.a, 3);
		// First ring tap clears the water and latches and slides the base out; the second ends the step.
		Host.Click(view.ringTouch.gameObject);
		Host.Wait(3f);
		Assert.Equal(0f, latch1.color.a, 3);
		Assert.Equal(0f, gold3.color.a, 3);
		Assert.Equal(12f, view.baseArm.localPosition.x, 3);
		Assert.Equal(0f, view.ringBase.localPosition.x, 3);
		Assert.False(Done(s.tools["FanTool"]));
		Host.Click(view.ringTouch.gameObject);
		Host.Wait(2f);
		Assert.True(Done(s.tools["FanTool"]));

		Host.Drag(s.tools["SanderTool"].gameObject, sanderTarget.transform.position, 4f);
		Host.Wait(0.5f);
		Assert.Equal(0f, dust.color.a, 3);
		Assert.True(Done(s.tools["SanderTool"]));

		Pick(s.tools["Gem1Tool"], gem1Target, bars[0], 2);
		Assert.Equal(2, bigGem.displayIndex);
		Assert.True(bigGem.transform.GetChild(2).gameObject.activeSelf);
		// Vo/57 plays only once the second gem is confirmed.
		Assert.False(Printed("[audio] play Vo/57"));
		Pick(s.tools["Gem2Tool"], gem2Target, bars[1], 1);
		Assert.Equal(1, smallGem.displayIndex);
		Assert.True(Printed("[audio] play Vo/57"));

		// Finish story: "62_1" flashes and rings later, "62_2" the heart 2 s on; then the level is complete.
		s.TellStory(view.finishStory);
		Assert.False(s.tools["BaseTool"].gameObject.activeInHierarchy);
		Assert.True(Printed("[particle] play flish"));
		Assert.True(Printed("[audio] play UI/all_done"));
		// The map level and completion count change as soon as the finish story is told, before
		// any waiting.
		Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
		Host.Wait(7f);
		// Two heart bursts in all: the start story's "48" and the finish story's "62_2".
		Assert.Equal(2, Count("[particle] play heart"));
		Assert.True(Printed("[audio] play UI/shiny_2"));
		Assert.NotNull(Host.Find("Canvas/PresentPopup"));
		NoErrors();
	}

	// The base tool stays tappable while its clip chain runs, and the sander's erase callback comes
	// again on every frame it rubs the erased dust: both count once.
	[Fact]
	public void RepeatedBaseTapAndSanderRubCountOnce()
	{
		// A header-only finish CSV, since this test never tells the finish story.
		StartLevel(Head);
		Host.Click(s.tools["BaseTool"].gameObject);
		Host.Wait(0.2f);
		Host.Click(s.tools["BaseTool"].gameObject);
		Host.Wait(2.5f);
		Assert.Equal(1, Count("[audio] play Vo/53"));
		// After two base taps 0.2 s apart, Vo/53 plays once and dropper 1 has moved from x 8 to x
		// 2.
		Assert.Equal(2f, dropper1.transform.localPosition.x, 3);

		Host.Drag(s.tools["SanderTool"].gameObject, sanderTarget.transform.position, 4f);
		Host.Wait(0.5f);
		Assert.True(Done(s.tools["SanderTool"]));
		// Takes the shiny count once the dust is cleared. A second 1 s rub over the same dust must
		// leave it unchanged.
		int shiny = Count("[audio] play UI/shiny");
		Host.Drag(s.tools["SanderTool"].gameObject, sanderTarget.transform.position, 1f);
		Assert.Equal(shiny, Count("[audio] play UI/shiny"));
		NoErrors();
	}
}

/*
 * Plays Level 5 through the same scripted host. Build registers the gate jigsaw, flower and food
 * popups, and creates five named toolbar tools that it wires to the view controller, plus the two
 * second bars. Begin builds, steps and tells the start story. Carpet, Gate, Style, Flowers and
 * Cake each drive one tool and assert that its "Done" marker shows, and the first test runs them
 * in that order before telling the finish story. The second test closes the flower and cake popups
 * unfinished and checks that both steps stay open.
 */
using System;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Slot = Bone2D.Slot;

// Job 13: Level 5, the wedding: carpet, gate jigsaw and gate, style, flowers and cake between two stories.
public class Level5Tests : GameTest
{
	/// <summary>
	/// Each story appends its rows after this header. For example, the start story has two Bride
	/// rows whose voices are Vo/s5a and Vo/s5b.
	/// </summary>
	const string Head = "role,direction,animation,endAnimation,interaction,filePath,text,delay,soundEffects\n";

	LevelScene s;
	Level5.GameViewController v;
	/// <summary>
	/// Kept so the gate and style tools can be dragged onto these positions and their Arrow
	/// children checked.
	/// </summary>
	Collider2D gateTarget, styleTarget;

	/// <summary>
	/// Creates a draggable Image tool whose only collider is target, with hover routed to the given
	/// handler.
	/// </summary>
	static CollisionTriggerTool Tool(string name, Transform parent, float x, float y, Collider2D target, UnityAction<CollisionTriggerTool> hover)
	{
		GameObject go = LevelScene.Go(name, parent, x, y, true);
		go.AddComponent<Image>();
		go.AddComponent<UGUIDrag>();
		CollisionTriggerTool tool = go.AddComponent<CollisionTriggerTool>();
		tool.colliders = new Collider2D[] { target };
		tool.onHover.AddListener(hover);
		return tool;
	}

	static Slot NewSlot(string name, Transform parent, int displays, float alpha = 1)
	{
		Slot slot = LevelScene.Go(name, parent, 0, 0).AddComponent<Slot>();
		for (int i = 0; i < displays; i++)
			LevelScene.Go(name + i, slot.transform, 0, 0).AddComponent<SpriteRenderer>();
		// The slot starts on its first display, or at -1 when it has none. alpha sets the slot
		// colour, so the ribbon and gate slots start invisible with alpha 0.
		slot.displayIndex = displays > 0 ? 0 : -1;
		slot.color = new Color(1, 1, 1, alpha);
		return slot;
	}

	static ParticleSystem Particle(string name, Transform parent)
	{
		return LevelScene.Go(name, parent, 0, 0).AddComponent<ParticleSystem>();
	}

	// A second bar: its items first (their index is the choice), then its "Confirm".
	static Transform Bar(string name, Transform canvas, int items, Action<GameObject> pick, Action confirm)
	{
		Transform bar = LevelScene.Go(name, canvas, 0, -6, true).transform;
		for (int i = 0; i < items; i++) {
			GameObject item = LevelScene.Go(name + i, bar, i, 0, true);
			// item is declared inside the loop, so each listener hands pick its own item.
			item.AddComponent<Button>().onClick.AddListener(() => pick(item));
		}
		LevelScene.Go("Confirm", bar, 5, 0, true).AddComponent<Button>().onClick.AddListener(() => confirm());
		return bar;
	}

	static void Popup<T>(string name, Action<T, Transform> fill) where T : BasePopUp
	{
		Host.RegisterPrefab(name, () => {
			GameObject root = new GameObject(name, typeof(RectTransform));
			T p = root.AddComponent<T>();
			// Unlike Level4, the hand here is a transform (handUITip), and each popup gets a Close
			// button wired to p.Close.
			p.handUITip = LevelScene.Go("Hand", root.transform, 0, 0, true).transform;
			p.handUITip.gameObject.SetActive(false);
			p.doneParticle = Particle(name + "Done", root.transform);
			LevelScene.Go("Close", root.transform, 6, 4, true).AddComponent<Button>().onClick.AddListener(p.Close);
			fill(p, root.transform);
			return root;
		});
	}

	static Text Label(string name, Transform parent)
	{
		return LevelScene.Go(name, parent, 0, 0, true).AddComponent<Text>();
	}

	// The Level5 scene and its three popups as the inspector would wire them; the map stands at level 5.
	void Build()
	{
		UnlockManager.instance.SaveMapSceneUnlocked("Level5");
		UnlockManager.instance.SetMapLevel(5);
		Host.RegisterPrefab("PresentPopup", () => LevelScene.UI("PresentPopup", null).AddComponent<PresentPopupController>().gameObject);
		Popup<JigsawSecondPopController>("GatePopup", (p, t) => {
			p.topPartsPoints = LevelScene.Go("Top", t, 0, 0).transform;
			p.topParts = LevelScene.Go("Parts", t, 0, 0).transform;
			p.bottomPartsPoints = LevelScene.Go("Bottom", t, 0, 0).transform;
			p.maskLightContainer = LevelScene.Go("Lights", t, 0, 0).transform;
			// Two parts, P0 and P1, sit at x -1 and 1. The top points at y 2 carry the colliders,
			// the bottom points sit at y -2, and the mask lights start transparent.
			for (int i = 0; i < 2; i++) {
				string n = "P" + i;
				Collider2D top = LevelScene.Go(n, p.topPartsPoints, 2 * i - 1, 2).AddComponent<BoxCollider2D>();
				LevelScene.Go(n, p.bottomPartsPoints, 2 * i - 1, -2);
				LevelScene.Go(n, p.maskLightContainer, 2 * i - 1, 2, true).AddComponent<Image>().color = new Color(1, 1, 1, 0);
				// Each part tool lives under topParts and targets the top point of the same index.
				// Gate drags P i onto topPartsPoints child i.
				Particle("Glow", Tool(n, p.topParts, 0, 0, top, p.OnPartHover).transform);
			}
			p.GateArm = LevelScene.Go("Gate", t, 0, 4).AddComponent<Bone2D.Armature>();
			// The ribbon slot starts at alpha 0, and Gate expects it white once both parts are
			// placed.
			Slot ribbon = NewSlot("Ribbon", p.GateArm.transform, 2, 0);
			// The ribbon tool's only target is a Knot collider under the ribbon's first display,
			// and the tool stays at zero scale until the jigsaw is done.
			p.RibbonTool = Tool("RibbonTool", t, 0, -4, LevelScene.Target("Knot", ribbon.transform.GetChild(0), 0, 0), p.OnRibbonHover);
			p.RibbonTool.transform.localScale = Vector3.zero;
			p.currentText = Label("Current", t);
			p.totalText = Label("Total", t);
			p.doneImage = LevelScene.Go("DoneImage", t, 0, 0, true).AddComponent<Image>();
		});
		Popup<FlowerPopup>("FlowerPopup", (p, t) => {
			p.Basket = LevelScene.Go("Basket", t, 0, 3).transform;
			for (int i = 0; i < 5; i++) {
				// Vases sit at x = 2i - 4, that is -4, -2, 0, 2 and 4, with transparent images.
				// Flowers waits for Vase4 to reach alpha 1.
				BoxCollider2D vase = LevelScene.Target("Vase" + i, t, 2 * i - 4, 1);
				vase.gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 0);
				CollisionTriggerTool flower = Tool("Flower" + i, t, 2 * i - 4, -2, vase, p.OnFlowerHover);
				// Only Flower0 is stored on the popup; the other flowers exist only in its
				// hierarchy.
				if (i == 0)
					p.flowerTool1 = flower;
			}
		});
		Popup<FoodPopup>("FoodPopup", (p, t) => {
			p.container = LevelScene.Go("container", t, 0, 0).transform;
			Transform content = LevelScene.Go("Content", p.container, 0, 0).transform;
			LevelScene.Go("Appay (1)", content, -2, 2);
			// Builds the nested path cake/slots/cake_cream/cake_cream under Content.
			LevelScene.Go("cake_cream", LevelScene.Go("cake_cream", LevelScene.Go("slots", LevelScene.Go("cake", content, 0, 0).transform, 0, 0).transform, 0, 0).transform, 0, 0);
			p.painter = LevelScene.Go("Painter", content, 0, 0).AddComponent<RenderTexturePainter>();
			// The painter's 8 by 8 collider gives the brush an area to paint in.
			p.painter.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(8, 8);
			GameObject brush = LevelScene.Go("Brush", content, -3, -3, true);
			brush.AddComponent<UGUIDrag>();
			p.brushTool = brush.AddComponent<ScribbleCleanTool>();
			p.brushTool.painter = p.painter;
			Slot cherry = NewSlot("CherrySlot", content.Find("cake"), 1);
			// The cherry slot starts empty at -1. Cake expects it to stay -1 until the brushing is
			// done, and to become 0 afterwards.
			cherry.displayIndex = -1;
			cherry.transform.localPosition = new Vector3(0, 1, 0);
			p.flowerTool = Tool("Cherry", content, 3, -3, cherry.gameObject.AddComponent<BoxCollider2D>(), p.OnToolHover);
			p.flowerTool.gameObject.AddComponent<UIToolCompleteCheck>();
		});
		s = LevelScene.Build<Level5.LevelPageManager, Level5.GameViewController, Level5.GameUIController>(
			new string[] { "CarpetTool", "GateTool", "StyleTool", "FlowerTool", "CakeTool" }, sc => {
			v = sc.View<Level5.GameViewController>();
			Transform ui = sc.canvas.transform;
			for (int i = 0; i < 5; i++)
				ui.Find("ToolBar").GetChild(i).localPosition = new Vector3(3 * i - 6, -4, 0);
			v.startStory = sc.Story<Level5.LevelStartStory>("StartStory",
				Head + "Bride,Left,talk,,,Vo/s5a,Hello\nBride,Right,79,,,Vo/s5b,Oh no\n", "talk", "79");
			v.finishStory = sc.Story<Level5.LevelFinishStory>("FinishStory",
				Head + "Bride,Left,84,,,Vo/f5a,Yes\nBride,Right,86,,,Vo/f5b,Bye\n", "talk");
			v.finishStory.enabled = false;
			// The finish story starts disabled and at zero scale, and carries a Couple skeleton
			// whose only clips are 82, 84 and 86.
			v.finishStory.transform.localScale = Vector3.zero;
			SkeletonData data = new SkeletonData();
			foreach (string c in new string[] { "82", "84", "86" })
				data.animations.Add(new Spine.Animation(c, 1f));
			LevelScene.Go("Couple", v.finishStory.transform, 0, 0).AddComponent<SkeletonAnimation>().Initialize(data);

			CollisionTriggerTool gate = sc.tools["GateTool"], style = sc.tools["StyleTool"];
			sc.tools["CarpetTool"].onClick.AddListener(v.OnTool1CarpetClick);
			gate.onClick.AddListener(v.OnTool2GateClick);
			gateTarget = LevelScene.Target("GateTarget", v.container, -3, 2);
			gate.colliders = new Collider2D[] { gateTarget };
			gate.onHover.AddListener(v.OnTool2GateHover);
			styleTarget = LevelScene.Target("StyleTarget", v.container, 0, 2);
			style.colliders = new Collider2D[] { styleTarget };
			style.onHover.AddListener(v.OnTool3StyleHover);
			// StyleTool gets clickTool false; the tests complete it only by dragging it onto
			// styleTarget.
			style.GetComponent<UIToolCompleteCheck>().clickTool = false;
			sc.tools["FlowerTool"].onClick.AddListener(v.OnTool4FlowerClick);
			sc.tools["CakeTool"].onClick.AddListener(v.OnTool5CakeClick);

			v.carpetSlot = NewSlot("Carpet", v.container, 3);
			v.Mask = LevelScene.Go("Mask", v.container, 0, -4).transform;
			LevelScene.Go("DragParticle", v.Mask, 0, 0);
			v.gateArm = LevelScene.Go("Gate", v.container, -3, 3).AddComponent<Bone2D.Armature>();
			NewSlot("GateSlot", v.gateArm.transform, 1, 0);
			v.styleSlots = new Slot[] { NewSlot("Hair", v.container, 2), NewSlot("Veil", v.container, 2) };
			v.FlowerParticle = Particle("FlowerParticle", v.container);
			v.PointParticle = Particle("Point", v.container);
			v.boomParticle1 = Particle("Boom1", v.container);
			v.boomParticle2 = Particle("Boom2", v.container);
			v.stypleParticle = Particle("StyleParticle", v.container);
			// The second bars go in this order: carpet first, then style.
			sc.canvas.GetComponent<Level5.GameUIController>().secondBars = new Transform[] {
				Bar("CarpetBar", ui, 3, v.OnChangeCarpet, v.OnCarpetConfirmed),
				Bar("StyleBar", ui, 2, v.OnChangeStyle, v.OnStyleConfirmed) };
		});
	}

	static void Until(Func<bool> done, float seconds = 8f)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++)
			Host.Step();
		Assert.True(done());
	}

	bool Done(string tool)
	{
		// A tool counts as done when its child "Done" is active.
		return s.tools[tool].transform.Find("Done").gameObject.activeSelf;
	}

	Transform Canvas(string path)
	{
		return s.canvas.transform.Find(path);
	}

	// Starts the level and tells the start story to its end, with the music of "79" in it.
	void Begin()
	{
		Build();
		Host.Step();
		s.TellStory(v.startStory);
		Host.Wait(0.6f);
		Assert.True(Canvas("ToolBar").gameObject.activeSelf);
	}

	void Carpet()
	{
		Transform bar = Canvas("CarpetBar");
		Assert.False(bar.gameObject.activeSelf);
		Host.Click(s.tools["CarpetTool"].gameObject);
		Assert.True(bar.gameObject.activeSelf);
		Host.Click(bar.Find("CarpetBar2").gameObject);
		Host.Wait(0.5f);
		// A quick second pick restarts the sweep from the bottom.
		Host.Click(bar.Find("CarpetBar1").gameObject);
		Assert.Equal(1, v.carpetSlot.displayIndex);
		Assert.True(v.Mask.localPosition.y < -3.5f);
		Host.Wait(1.1f);
		Assert.Equal(4f, v.Mask.localPosition.y, 3);
		// Picking alone does not finish the step; only Confirm hides the bar and marks the tool
		// done.
		Assert.False(Done("CarpetTool"));
		Host.Click(bar.Find("Confirm").gameObject);
		Assert.False(bar.gameObject.activeSelf);
		Assert.True(Done("CarpetTool"));
	}

	void Gate()
	{
		CollisionTriggerTool gate = s.tools["GateTool"];
		Vector3 home = gate.transform.position;
		// Before the jigsaw the gate only opens it.
		Host.Drag(gate.gameObject, gateTarget.transform.position);
		// Before the jigsaw, dropping the gate tool on its target is expected to leave it back at
		// its starting position.
		Assert.Equal(home, gate.transform.position);
		Host.Click(gate.gameObject);
		GameObject popup = Host.Find("Canvas/GatePopup");
		JigsawSecondPopController jig = popup.GetComponent<JigsawSecondPopController>();
		Until(() => jig.handUITip.gameObject.activeSelf);
		Assert.Equal("2", jig.totalText.text);
		for (int i = 0; i < 2; i++)
			Host.Drag(jig.topParts.Find("P" + i).gameObject, jig.topPartsPoints.GetChild(i).position);
		Until(() => jig.RibbonTool.transform.localScale == Vector3.one);
		Assert.Equal("2", jig.currentText.text);
		Assert.Equal(Color.white, jig.GateArm.GetComponentInChildren<Slot>().color);
		Slot ribbon = jig.GateArm.GetComponentInChildren<Slot>();
		Host.Drag(jig.RibbonTool.gameObject, jig.RibbonTool.colliders[0].transform.position);
		Until(() => ribbon.displayIndex == 1);
		Assert.True(Printed("[audio] play curtains"));
		Until(() => popup == null);
		Until(() => Canvas("HandTip").gameObject.activeSelf);
		// Once the jigsaw is done, clickTool is off, so a further click opens no popup and the
		// drag is what finishes the gate.
		Assert.False(gate.GetComponent<UIToolCompleteCheck>().clickTool);
		Host.Click(gate.gameObject);
		Assert.Null(Host.Find("Canvas/GatePopup"));
		Host.Drag(gate.gameObject, gateTarget.transform.position);
		Assert.False(gateTarget.transform.Find("Arrow").gameObject.activeSelf);
		Until(() => Done("GateTool"));
		Until(() => v.gateArm.GetComponentInChildren<Slot>().color == Color.white);
		Until(() => gate.transform.position == home);
	}

	void Style()
	{
		Transform bar = Canvas("StyleBar");
		Host.Drag(s.tools["StyleTool"].gameObject, styleTarget.transform.position);
		// Dropping the style tool hides the target's Arrow, and the style bar is then expected to
		// show.
		Assert.False(styleTarget.transform.Find("Arrow").gameObject.activeSelf);
		Until(() => bar.gameObject.activeSelf);
		Host.Click(bar.Find("StyleBar1").gameObject);
		// Choosing StyleBar1 sets both the hair slot and the veil slot to display 1.
		Assert.Equal(1, v.styleSlots[0].displayIndex);
		Assert.Equal(1, v.styleSlots[1].displayIndex);
		Assert.True(Printed("[particle] play StyleParticle"));
		Assert.False(Done("StyleTool"));
		Host.Click(bar.Find("Confirm").gameObject);
		Assert.True(Done("StyleTool"));
		Assert.True(Printed("[audio] play Vo/80"));
	}

	GameObject Open(string tool, string popup)
	{
		Host.Click(s.tools[tool].gameObject);
		GameObject go = Host.Find("Canvas/" + popup);
		Assert.NotNull(go);
		// Waits half a second after opening before the popup's contents are checked.
		Host.Wait(0.5f);
		return go;
	}

	void Flowers()
	{
		GameObject popup = Open("FlowerTool", "FlowerPopup");
		Assert.True(popup.GetComponent<FlowerPopup>().handUITip.gameObject.activeSelf);
		Image vase = popup.transform.Find("Vase4").GetComponent<Image>();
		for (int i = 0; i < 5; i++)
			Host.Drag(popup.transform.Find("Flower" + i).gameObject, popup.transform.Find("Vase" + i).position);
		Assert.False(popup.GetComponent<FlowerPopup>().handUITip.gameObject.activeSelf);
		// The last vase filling to alpha 1 marks the flower popup as complete.
		Until(() => vase.color.a == 1f);
		Assert.True(Printed("[particle] play FlowerPopupDone"));
		Until(() => popup == null);
		Assert.True(Printed("[particle] play FlowerParticle"));
		Assert.True(Done("FlowerTool"));
	}

	void Cake()
	{
		FoodPopup food = Open("CakeTool", "FoodPopup").GetComponent<FoodPopup>();
		// After the cream shake the hand moves by its small offset from where it stands, eight times.
		food.handUITip.localPosition = new Vector3(1, 2, 0);
		Until(() => food.handUITip.gameObject.activeSelf);
		Until(() => !food.handUITip.gameObject.activeSelf, 9f);
		Assert.True((food.handUITip.localPosition - new Vector3(151, 302, 0)).magnitude < 1e-3f);
		GameObject cherry = food.flowerTool.gameObject;
		Slot slot = food.flowerTool.colliders[0].GetComponent<Slot>();
		// The topping waits for the brushing.
		Host.Drag(cherry, slot.transform.position);
		// Dropping the cherry before brushing is expected to leave the slot empty.
		Assert.Equal(-1, slot.displayIndex);
		Host.Wait(0.5f);
		// The brush is dragged over 2.5 s. It is expected to be destroyed afterwards, with the
		// paint sound started and stopped.
		Host.Drag(food.brushTool.gameObject, new Vector3(3, 3, 0), 2.5f);
		Assert.True(food.brushTool == null);
		Assert.True(Printed("[audio] play paint"));
		Assert.True(Printed("[audio] stop paint"));
		Host.Drag(cherry, slot.transform.position);
		Until(() => slot.displayIndex == 0);
		Assert.True(cherry == null);
		Until(() => food == null);
		Assert.True(Printed("[audio] play Vo/81"));
		Assert.True(Done("CakeTool"));
	}

	[Fact]
	public void Level5PlaysThroughFromTheCarpetToTheLevelComplete()
	{
		Begin();
		// IndexOf returns -1 for a missing line, so these checks also require the lines to exist:
		// first Vo/s5a, then the bad BGM, then story2.
		int bad = Host.Lines.IndexOf("[audio] play BGM/LV5_bgm_bad");
		Assert.True(bad > Host.Lines.IndexOf("[audio] play Vo/s5a"));
		Assert.True(Host.Lines.IndexOf("[audio] play BGM/BGM_LV5game_story2") > bad);
		Assert.True(v.startStory == null);

		Carpet();
		Gate();
		Style();
		Flowers();
		SkeletonAnimation couple = v.finishStory.mainSkAnimation;
		// The couple's track 0 stays empty until the cake is done.
		Assert.Null(couple.state.GetCurrent(0));
		Cake();

		// The finish story rests on "82" until its first line.
		Until(() => couple.state.GetCurrent(0) != null);
		Assert.Equal("82", couple.state.GetCurrent(0).Animation.name);
		// The couple holds clip "82" with a timeScale of 0.
		Assert.Equal(0f, couple.timeScale);
		Assert.False(Canvas("ToolBar").gameObject.activeSelf);
		Assert.False(Canvas("BookBtn").gameObject.activeSelf);
		s.TellStory(v.finishStory);
		Assert.True(Printed("[audio] play Vo/f5b"));
		Assert.True(Printed("[audio] play BGM/BGM_wedding"));
		Assert.True(Printed("[particle] play Point"));
		Assert.True(Printed("[particle] play Boom1"));
		Assert.True(Printed("[particle] stop Boom2"));
		Assert.False(Printed("[particle] stop Point"));
		// The bad BGM line must appear exactly twice across the whole run.
		Assert.Equal(2, Host.Lines.Count(l => l == "[audio] play BGM/LV5_bgm_bad"));
		Host.Wait(2.5f);
		Assert.True(Printed("[audio] play UI/all_done"));
		Assert.True(Printed("[particle] play leveldone"));
		// Finishing at map level 5 raises the unlocked level to 6.
		Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
		Assert.NotNull(Host.Find("Canvas/PresentPopup"));
		NoErrors();
	}

	// Only a finished popup marks its step done; closed early, the tool still opens a fresh popup.
	[Fact]
	public void FlowerAndCakePopupsClosedUnfinishedLeaveTheirStepsOpen()
	{
		Begin();
		string[] steps = { "FlowerTool", "FlowerPopup", "CakeTool", "FoodPopup" };
		for (int i = 0; i < steps.Length; i += 2) {
			GameObject popup = Open(steps[i], steps[i + 1]);
			// For the flowers this drags Flower0; for the cake it drags the brush. Both go to (-4,
			// 1, 0), the same numbers as Vase0's local placement, and the popup is then closed.
			Host.Drag(popup.transform.Find(i == 0 ? "Flower0" : "container/Content/Brush").gameObject, new Vector3(-4, 1, 0));
			Host.Click(popup.transform.Find("Close").gameObject);
			Until(() => popup == null);
			Assert.False(Done(steps[i]));
			// Reopening is expected to create a fresh popup, which Open asserts is non-null.
			Open(steps[i], steps[i + 1]);
		}
		Assert.False(Printed("[particle] play FlowerParticle"));
		Assert.False(Printed("[audio] play Vo/81"));
		// Closing the cake popup mid-brush still leaves a "stop paint" line.
		Assert.True(Printed("[audio] stop paint"));
		NoErrors();
	}
}

/*
 * Plays Levels 1 and 2 through a scripted Host that registers prefabs, clicks, drags and waits,
 * then checks the tools' "Done" markers, printed log lines and unlock progress. Static builders
 * assemble each popup's object tree with the references its controller reads, and wire every
 * tool's hover callback to a handler on that controller. Each test registers these builders under
 * the popup's name before the level scene is built, and after a tool click the popup is looked up
 * with Find. The Play helpers chain the drags and taps a player would make, with waits long enough
 * for each step's animation to finish before the next one. The last tests cover the scene lock,
 * the level-complete path back to the map and interstitial ads pausing time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// Levels 1 and 2 played through their popups, the scene lock, the level end and the interstitial pause.
public class Level12Tests : GameTest
{
	/// <summary>
	/// Keys into s.tools: Open, Done and the click wiring in Level1 look tools up by these exact
	/// names.
	/// </summary>
	static readonly string[] Level1Tools = { "ArmTool", "NeedleTool", "TowelTool" };
	static readonly string[] Level2Tools = { "SwabTool", "HerbTool", "GrindTool", "MixTool", "PillTool" };

	// ---- small builders ----

	static GameObject N(string name, Transform parent, float x = 0, float y = 0)
	{
		// Every builder goes through here, so each node is a UI object whose local position is set
		// with z fixed at 0.
		GameObject go = LevelScene.UI(name, parent);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// Returns the new component rather than its GameObject so callers can set its fields in one
	/// expression.
	/// </summary>
	static T C<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
	{
		return N(name, parent, x, y).AddComponent<T>();
	}

	static CircleCollider2D Target(string name, Transform parent, float x, float y, float r = 0.5f)
	{
		CircleCollider2D c = C<CircleCollider2D>(name, parent, x, y);
		c.radius = r;
		return c;
	}

	// The towels' target: a slot they wipe away.
	static CircleCollider2D Wet(Transform parent, float x, float y)
	{
		// A radius of 3.5 is seven times Target's default 0.5, so a towel drag that ends anywhere
		// in a wide area still lands on the slot.
		CircleCollider2D c = Target("Wet", parent, x, y, 3.5f);
		c.gameObject.AddComponent<Bone2D.Slot>();
		return c;
	}

	// A dragged tool; gated: it has a UIToolCompleteCheck with touch off (click tool when click).
	static CollisionTriggerTool Tool(string name, Transform parent, float x, float y, UnityAction<CollisionTriggerTool> hover, Collider2D target, bool gated = false, bool click = false)
	{
		// Components are added in this order: Image, UGUIDrag, the optional UIToolCompleteCheck,
		// and the CollisionTriggerTool last. colliders holds exactly the one target, which DragTo
		// reads back as colliders[0].
		GameObject go = N(name, parent, x, y);
		go.AddComponent<Image>();
		go.AddComponent<UGUIDrag>();
		if (gated) {
			UIToolCompleteCheck check = go.AddComponent<UIToolCompleteCheck>();
			check.clickTool = click;
		}
		CollisionTriggerTool t = go.AddComponent<CollisionTriggerTool>();
		t.colliders = new Collider2D[] { target };
		t.onHover.AddListener(hover);
		return t;
	}

	static Bone2D.Armature Arm(string name, Transform parent, params string[] anims)
	{
		Bone2D.Armature a = C<Bone2D.Armature>(name, parent);
		a.anims = anims;
		return a;
	}

	static SpriteTouch Touch(string name, Transform parent, float x, float y, UnityAction onDown)
	{
		// Touches start with touchEnable off, and onDown carries the handler.
		SpriteTouch t = C<SpriteTouch>(name, parent, x, y);
		t.touchEnable = false;
		t.onDown.AddListener(onDown);
		return t;
	}

	static T Popup<T>(string name) where T : BasePopUp
	{
		// Every popup root gets a RectTransform plus the hand tip, click tip and done particle
		// that BasePopUp holds, so popups differ only in what their own builder adds.
		GameObject root = new GameObject(name, typeof(RectTransform));
		T p = root.AddComponent<T>();
		p.handUITip = N("HandTip", root.transform).transform;
		p.handClickTip = N("HandClick", root.transform);
		p.doneParticle = C<ParticleSystem>("done", root.transform);
		return p;
	}

	static T Find<T>() where T : Object
	{
		// Returns null when no active object of T exists, which the tests use to check that a
		// popup has closed.
		return Object.FindObjectOfType<T>();
	}

	static bool Done(LevelScene s, string tool)
	{
		// Reads the child named "Done" under the tool, so every tool in s.tools needs one. Find
		// returns null for a missing child, and the call then throws.
		return s.tools[tool].transform.Find("Done").gameObject.activeSelf;
	}

	static void DragTo(CollisionTriggerTool t, float seconds = 0.5f)
	{
		// Drags to the world position of the first collider's transform over the given seconds,
		// 0.5 by default.
		Host.Drag(t.gameObject, t.colliders[0].transform.position, seconds);
	}

	static void Tap(Component c, float wait = 0.6f)
	{
		Host.Click(c.gameObject);
		Host.Wait(wait);
	}

	// Opens the tool's popup and waits until it has grown in.
	static void Open(LevelScene s, string tool)
	{
		Host.Click(s.tools[tool].gameObject);
		Host.Wait(0.5f);
	}

	static void RegisterPresent()
	{
		// Both level tests end by asserting that a PresentPopupController exists, which needs this
		// prefab.
		Host.RegisterPrefab("PresentPopup", () => Popup<PresentPopupController>("PresentPopup").gameObject);
	}

	// ---- Level 1 ----

	static LevelScene Level1()
	{
		// The Build callback binds each tool-bar button to its handler on the Level 1 view.
		return LevelScene.Build<Level1.LevelPageManager, Level1.GameViewController, Level1.GameUIController>(Level1Tools, s => {
			Level1.GameViewController v = s.View<Level1.GameViewController>();
			s.tools["ArmTool"].onClick.AddListener(v.OnTool1ArmClick);
			s.tools["NeedleTool"].onClick.AddListener(v.OnTool2NeedleClick);
			s.tools["TowelTool"].onClick.AddListener(v.OnTool3TowelClick);
		});
	}

	static GameObject ArmPopup()
	{
		// The towel tool targets the "Arm" collider, the ribbon armature has a "tie" animation,
		// and RibbonSlot carries two display children, "tied" and "open".
		ArmController c = Popup<ArmController>("ArmPopup");
		Transform r = c.transform;
		c.tool = Tool("Towel", r, -3, -3, c.OnTowelHover, Target("Arm", r, 0, 0));
		c.ribbonArm = Arm("Ribbon", r, "tie");
		c.RibbonSlot = C<Bone2D.Slot>("RibbonSlot", c.ribbonArm.transform);
		N("tied", c.RibbonSlot.transform);
		N("open", c.RibbonSlot.transform);
		c.ribbonTouch = Touch("RibbonTouch", r, 1, 1, c.OnRibbonTouch);
		// Each blood slot i gets a particle system, a "spot" touch and a hidden "clean" child. Its
		// particle becomes p1, p2 or p3, so the slot named blood0 backs p1 and blood2 backs p3.
		ParticleSystem[] ps = new ParticleSystem[3];
		for (int i = 0; i < 3; i++) {
			Bone2D.Slot slot = C<Bone2D.Slot>("blood" + i, r, i - 1, 2);
			ps[i] = slot.gameObject.AddComponent<ParticleSystem>();
			// Assigns by index, so the controller's bloodTouchs array must already hold at least
			// three entries. The spots call OnTowelHover from onTouch.
			c.bloodTouchs[i] = C<SpriteTouch>("spot", slot.transform);
			c.bloodTouchs[i].touchEnable = false;
			c.bloodTouchs[i].onTouch.AddListener(c.OnTowelHover);
			N("clean", slot.transform).SetActive(false);
		}
		c.p1 = ps[0];
		c.p2 = ps[1];
		c.p3 = ps[2];
		return c.gameObject;
	}

	static GameObject NeedlePopup()
	{
		NeedleController c = Popup<NeedleController>("NeedlePopup");
		Transform r = c.transform;
		// The patient armature has three animations: painL, painR and idle.
		c.arm = Arm("Patient", r, "painL", "painR", "idle");
		c.R = C<Image>("R", r);
		c.L1 = C<Image>("L1", r);
		c.L2 = C<Image>("L2", r);
		// The first needle: pulled out of the left arm (a slot whose pin shows once it is out).
		GameObject left = N("L", r, 2, 0);
		left.AddComponent<Image>().enabled = false;
		left.AddComponent<Bone2D.Slot>();
		N("pin", left.transform).SetActive(false);
		CircleCollider2D first = ArrowTarget("spot", left.transform, 0, 0);
		C<ParticleSystem>("spark", first.transform);
		c.NeedleTool = Tool("Needle", r, -4, 0, c.OnNeedleToolHover, first);
		c.dish = N("Dish", r, 0, -3).transform;
		c.dish.gameObject.SetActive(false);
		// The slots node sits under Container/Content/needle/slots. The test picks the needle
		// tools out by that "slots" parent.
		Transform slots = N("slots", N("needle", N("Content", N("Container", r).transform).transform).transform).transform;
		for (int i = 0; i < 8; i++) {
			Transform hole = C<Bone2D.Slot>("hole" + i, r, i - 4, 3).transform;
			// Eight tools are named L0 to L3 and R4 to R7, and each aims at its own hole. For
			// example, i = 0 puts the hole at (-4, 3) and the tool at (-4, -3), with x rising to 3
			// for i = 7.
			CollisionTriggerTool t = Tool((i < 4 ? "L" : "R") + i, slots, i - 4, -3, c.OnNeedleToolHover2, Target("at", hole, 0, 0));
			// Raycasting is turned off on these eight images.
			t.GetComponent<Image>().raycastTarget = false;
		}
		CircleCollider2D skin = ArrowTarget("Skin", r, 4, 4);
		skin.gameObject.AddComponent<Bone2D.Slot>();
		// The brush is gated with clickTool on. The test both taps it, reaching OnBrushClick
		// through its UIToolCompleteCheck, and drags it onto the skin.
		c.BrushTool = Tool("Brush", r, -5, -4, c.OnBrushHover, skin, true, true);
		c.BrushTool.GetComponent<UIToolCompleteCheck>().onClick.AddListener(c.OnBrushClick);
		N("brush", c.BrushTool.transform);
		// The towel is gated without click and wipes the 3.5-radius Wet slot.
		c.TowelTool = Tool("Towel", r, 0, -5, c.OnTowelHover, Wet(r, 0, -1), true);
		return c.gameObject;
	}

	static GameObject TowelPopup()
	{
		TowelController c = Popup<TowelController>("TowelPopup");
		c.towelTool = Tool("Towel", c.transform, 0, -4, c.OnTowelHover, Wet(c.transform, 0, 0));
		return c.gameObject;
	}

	[Fact]
	public void Level1_ArmNeedleAndTowelPopupsPlayedToDoneEndTheLevel()
	{
		Host.RegisterPrefab("ArmPopup", ArmPopup);
		Host.RegisterPrefab("NeedlePopup", NeedlePopup);
		Host.RegisterPrefab("TowelPopup", TowelPopup);
		// With SceneLocked registered, the assertion after the one-second wait shows that Level 1
		// opens without a lock popup.
		Host.RegisterPrefab("SceneLocked", () => new GameObject("SceneLocked").AddComponent<ScenLockedController>().gameObject);
		RegisterPresent();
		LevelScene s = Level1();
		Host.Wait(1f);
		Assert.Null(Find<ScenLockedController>());
		Assert.True(s.tools["ArmTool"].gameObject.activeInHierarchy);

		Open(s, "ArmTool");
		ArmController arm = Find<ArmController>();
		DragTo(arm.tool);
		Host.Wait(0.5f);
		// The 1.5 s wait after the ribbon tap passes before the first blood particle is expected
		// to be playing.
		Tap(arm.ribbonTouch, 1.5f);
		Assert.True(Printed("[particle] play blood0"));
		// Taps the three blood spots in order, 0.6 s apart. The check below expects blood2's
		// particle to have stopped.
		for (int i = 0; i < 3; i++)
			Tap(arm.bloodTouchs[i]);
		Assert.True(Printed("[particle] stop blood2"));
		Host.Wait(1.5f);
		Assert.True(Done(s, "ArmTool"));
		Assert.Null(Find<ArmController>());

		Open(s, "NeedleTool");
		NeedleController needle = Find<NeedleController>();
		DragTo(needle.NeedleTool);
		Host.Wait(1.5f);
		// Once the first needle is out, its pin child under "L" shows.
		Assert.True(Host.Find("Canvas/NeedlePopup/L/pin").activeSelf);
		// ToArray takes a snapshot before the drags begin. Each needle is dragged over 0.3 s and
		// followed by a 0.2 s wait.
		foreach (CollisionTriggerTool t in needle.GetComponentsInChildren<CollisionTriggerTool>().Where(t => t.transform.parent.name == "slots").ToArray()) {
			DragTo(t, 0.3f);
			Host.Wait(0.2f);
		}
		Host.Wait(1f);
		// Host.Find returns null here, so the dish object is gone once all eight needles are
		// placed.
		Assert.Null(Host.Find("Canvas/NeedlePopup/Dish"));
		Tap(needle.BrushTool, 1.5f);
		DragTo(needle.BrushTool);
		Host.Wait(1.5f);
		DragTo(needle.TowelTool, 3f);
		Host.Wait(2f);
		Assert.True(Done(s, "NeedleTool"));
		// After two of the three tools, TowelTool is not done and all_done has not played yet.
		Assert.False(Done(s, "TowelTool"));
		Assert.False(Printed("[audio] play UI/all_done"));

		Open(s, "TowelTool");
		DragTo(Find<TowelController>().towelTool, 3f);
		Host.Wait(2f);
		Assert.True(Done(s, "TowelTool"));
		// The level-end sound and particle appear only after the third tool finishes.
		Assert.True(Printed("[audio] play UI/all_done"));
		Assert.True(Printed("[particle] play leveldone"));
		// The present popup is checked 2.5 s after the level ends.
		Host.Wait(2.5f);
		Assert.NotNull(Find<PresentPopupController>());
		NoErrors();
	}

	// ---- Level 2 ----

	const string Head = "role,direction,animation,endAnimation,interaction,filePath,text,delay,soundEffects\n";

	static LevelScene Level2(bool unlocked)
	{
		// Passing true records Level2 as unlocked before the scene is built. The lock test passes
		// false to start locked.
		if (unlocked)
			UnlockManager.instance.SaveMapSceneUnlocked("Level2");
		return LevelScene.Build<Level2.LevelPageManager, Level2.GameViewController, Level2.GameUIController>(Level2Tools, s => {
			Level2.GameViewController v = s.View<Level2.GameViewController>();
			v.flash = Add<ParticleSystem>("flash");
			v.particle = Add<ParticleSystem>("particle");
			v.pillFlash = Add<ParticleSystem>("pillFlash");
			// The trailing arguments repeat the animation column of each CSV row: 24, 25 and 29
			// here, and 37 and 43 in the finish story.
			v.startStory = s.Story<Level2.LevelStartStory>("StartStory", Head + "nurse,Left,24,,,Vo/l2_24,Look,,\nnurse,Right,25,,,Vo/l2_25,Magic,,\nnurse,Left,29,,,Vo/l2_29,Herbs,,\n", "24", "25", "29");
			v.finishStory = s.Story<Level2.LevelFinishStory>("FinishStory", Head + "nurse,Left,37,,,Vo/l2_37,Pills,,\nnurse,Right,43,,,Vo/l2_43,Well,,\n", "37", "43");
			// The scene holds the finish story disabled until the view starts it.
			v.finishStory.enabled = false;
			// The view's five click handlers are bound to the tool-bar buttons by name.
			s.tools["SwabTool"].onClick.AddListener(v.OnTool1SwabClick);
			s.tools["HerbTool"].onClick.AddListener(v.OnTool2HerbClick);
			s.tools["GrindTool"].onClick.AddListener(v.OnTool3GrindClick);
			s.tools["MixTool"].onClick.AddListener(v.OnTool4MixClick);
			s.tools["PillTool"].onClick.AddListener(v.OnTool5PillClick);
		});
	}

	static CircleCollider2D ArrowTarget(string name, Transform parent, float x, float y)
	{
		// Adds a child named "Arrow" under the target collider, beside the plain Target it builds.
		CircleCollider2D c = Target(name, parent, x, y);
		N("Arrow", c.transform);
		return c;
	}

	static GameObject MadicinePopup()
	{
		MadicineController c = Popup<MadicineController>("MadicinePopup");
		Transform r = c.transform;
		// All three bottle tools share this one Basket collider as their target.
		CircleCollider2D basket = ArrowTarget("Basket", r, 0, 0);
		c.Basket = basket.transform;
		c.Mask = N("Mask", r);
		c.Mask.SetActive(false);
		c.BowlArm = Arm("Bowl", r, "fill");
		c.bottleArm = Arm("Bottle", r, "2open", "3waterin", "4comeback");
		c.bottleTouch = Touch("BottleTouch", r, 3, 0, c.OnBottleTouch);
		for (int i = 0; i < 3; i++) {
			c.madicines[i] = N("herb" + i, r).transform;
			C<Bone2D.Slot>("leaf", c.madicines[i]);
			// Names the tools "1" to "3" so PlaySwab can reach them by the path MadicinePopup/i.
			// Each holds a bottle armature with a pour particle and a "cap" touch that calls
			// OnToolTouch.
			CollisionTriggerTool t = Tool((i + 1).ToString(), r, i - 1, -3, c.OnMadicineHover, basket);
			C<ParticleSystem>("pour" + i, Arm("bottle", t.transform, "2open", "3waterpour", "4waterpourout", "5comback").transform);
			Touch("cap", t.transform, 0, 0, c.OnToolTouch);
		}
		// The gated pestle aims at "Mouth" at (3, 2). Its UIToolCompleteCheck, not the trigger
		// tool, goes into PestleTool.
		CollisionTriggerTool pestle = Tool("Pestle", r, -3, 3, c.OnPestleHover, Target("Mouth", r, 3, 2), true);
		c.PestleTool = pestle.GetComponent<UIToolCompleteCheck>();
		C<ParticleSystem>("drops", Arm("pestle", pestle.transform).transform);
		return c.gameObject;
	}

	static GameObject MagicPopup()
	{
		MagicController c = Popup<MagicController>("MagicPopup");
		Transform r = c.transform;
		c.flash = C<ParticleSystem>("magicFlash", r);
		c.CutPlantArm = Arm("Plant", r, "2animation");
		c.KnifeTouch = C<SpriteTouch>("KnifeTouch", r, 2, 2);
		c.KnifeTouch.touchEnable = false;
		// The magic tool pours onto the "Herbs" target at the origin. The gated knife aims at
		// "Board" at (2, 0) and holds its own standby, cut and out armature.
		c.MagicTool = Tool("Magic", r, -3, -3, c.OnMagicHover, ArrowTarget("Herbs", r, 0, 0));
		C<ParticleSystem>("magicWater", c.MagicTool.transform);
		c.KnifeTool = Tool("Knife", r, 3, -3, c.OnKnifeHover, ArrowTarget("Board", r, 2, 0), true);
		Arm("knife", c.KnifeTool.transform, "1standby", "2cut", "3out");
		return c.gameObject;
	}

	static GameObject GrindPopup()
	{
		GrindController c = Popup<GrindController>("GrindPopup");
		c.PlantArm = Arm("Plant", c.transform, "grind");
		GameObject herbs = N("Herbs", c.transform);
		herbs.AddComponent<Image>();
		// The grinder's target has the 3.5 radius and sits under an Image named "Herbs".
		c.MagicTool = Tool("Grinder", c.transform, 0, -4, c.OnGrindHover, Target("at", herbs.transform, 0, 0, 3.5f));
		return c.gameObject;
	}

	static GameObject MixPopup()
	{
		MixController c = Popup<MixController>("MixPopup");
		Transform r = c.transform;
		c.remind = N("Remind", r);
		c.PlantArm = Arm("Plant", r, "2animation");
		// A single animation length of 1 s is set for the plant's one animation.
		c.PlantArm.animLengths = new float[] { 1f };
		c.BottleArm = Arm("Bottle", r, "3waterin");
		c.MashineTouch = C<SpriteTouch>("Machine", r);
		// A TouchEvent named "Rub" at (0, 3), which PlayMix drags across.
		C<TouchEvent>("Rub", r, 0, 3);
		CircleCollider2D pot = Target("Pot", r, 0, 0);
		pot.gameObject.AddComponent<Bone2D.Slot>();
		// All three tools aim at the same Pot, and the madicine and magic tools share
		// OnMagicHover.
		c.MushroomTool = Tool("Mushroom", r, -3, -3, c.OnMushroomHover, pot);
		c.MadicineTool = Tool("Madicine", r, 0, -3, c.OnMagicHover, pot);
		C<ParticleSystem>("drip", c.MadicineTool.transform);
		c.MagicTool = Tool("Magic", r, 3, -3, c.OnMagicHover, pot);
		C<ParticleSystem>("glow", c.MagicTool.transform);
		return c.gameObject;
	}

	static GameObject PillPopup()
	{
		PillController c = Popup<PillController>("PillPopup");
		Transform r = c.transform;
		c.hand = N("Hand", r);
		c.BallArm = Arm("Dough", r, "2rub", "3rub", "4cut");
		C<TouchEvent>("Rub", r, 0, 3);
		c.KnifeTool = Tool("Knife", r, -3, -3, c.OnMagicHover, Target("Board", r, 0, 0));
		// The knife starts at scale zero.
		c.KnifeTool.transform.localScale = Vector3.zero;
		Arm("knife", c.KnifeTool.transform, "1standby", "2cut", "3out");
		c.posGroup = N("Pos", r).transform;
		// Four plate positions p0 to p3 sit at (i, -4) and four balls at (i - 2, 2). Each ball has
		// a disabled touch that calls OnSmallBallTouch and three images, look1 to look3.
		for (int i = 0; i < 4; i++) {
			N("p" + i, c.posGroup, i, -4);
			Transform ball = N("ball" + i, r, i - 2, 2).transform;
			SpriteTouch t = C<SpriteTouch>("touch", ball);
			t.touchEnable = false;
			t.onTouch.AddListener(c.OnSmallBallTouch);
			t.gameObject.AddComponent<Image>();
			t.gameObject.AddComponent<Bone2D.Slot>();
			for (int k = 1; k < 4; k++)
				C<Image>("look" + k, ball);
			c.ballTouchs[i] = t;
		}
		return c.gameObject;
	}

	static CollisionTriggerTool PopTool(string path)
	{
		// Paths are relative to Canvas, where the popups are expected to sit.
		return Host.Find("Canvas/" + path).GetComponent<CollisionTriggerTool>();
	}

	static void PlaySwab(LevelScene s)
	{
		Open(s, "SwabTool");
		MadicineController m = Find<MadicineController>();
		// For each bottle: drag it to the basket, wait 0.5 s, then tap its cap twice, waiting 2 s
		// and then 0.5 s.
		for (int i = 1; i <= 3; i++) {
			CollisionTriggerTool bottle = PopTool("MadicinePopup/" + i);
			DragTo(bottle);
			Host.Wait(0.5f);
			Tap(bottle.GetComponentInChildren<SpriteTouch>(), 2f);
			Tap(bottle.GetComponentInChildren<SpriteTouch>(), 0.5f);
		}
		// After all three bottles, the last herb's leaf shows display index 3.
		Assert.Equal(3, Host.Find("Canvas/MadicinePopup/herb2/leaf").GetComponent<Bone2D.Slot>().displayIndex);
		Tap(m.bottleTouch, 0.5f);
		// The pestle drag is followed by a 3.5 s wait before the bottle is tapped again.
		DragTo(PopTool("MadicinePopup/Pestle"));
		Host.Wait(3.5f);
		Tap(m.bottleTouch, 2f);
	}

	static void PlayHerb(LevelScene s)
	{
		Open(s, "HerbTool");
		MagicController m = Find<MagicController>();
		DragTo(m.MagicTool);
		// 4.5 s passes between the magic pour and the knife drag.
		Host.Wait(4.5f);
		DragTo(m.KnifeTool);
		Host.Wait(0.5f);
		// Four knife taps, each followed by a 0.6 s wait.
		for (int i = 0; i < 4; i++)
			Tap(m.KnifeTouch);
		Host.Wait(1.5f);
	}

	static void PlayMix(LevelScene s)
	{
		Open(s, "MixTool");
		MixController m = Find<MixController>();
		// The three drags run back to back, each lasting 0.5 s.
		DragTo(m.MushroomTool);
		DragTo(m.MadicineTool);
		DragTo(m.MagicTool);
		Host.Wait(4f);
		// Rubs by dragging Rub to (3, 3, 0) over 1.5 s.
		Host.Drag(Host.Find("Canvas/MixPopup/Rub"), new Vector3(3, 3, 0), 1.5f);
		Host.Wait(1.5f);
	}

	static void PlayPill(LevelScene s)
	{
		Open(s, "PillTool");
		PillController m = Find<PillController>();
		Host.Drag(Host.Find("Canvas/PillPopup/Rub"), new Vector3(3, 3, 0));
		Host.Wait(1f);
		DragTo(m.KnifeTool);
		Host.Wait(1f);
		Transform first = m.ballTouchs[0].transform;
		// Four balls each get three taps, twelve in all at 0.6 s apart.
		foreach (SpriteTouch ball in m.ballTouchs)
			for (int k = 0; k < 3; k++)
				Tap(ball);
		// The first ball has gone to its plate slot.
		Assert.Equal(m.posGroup.GetChild(0).position, first.position);
		Host.Wait(1.5f);
	}

	[Fact]
	public void Level2_StoryFivePopupsAndFinishStoryCompleteTheLevel()
	{
		Host.RegisterPrefab("MadicinePopup", MadicinePopup);
		Host.RegisterPrefab("MagicPopup", MagicPopup);
		Host.RegisterPrefab("GrindPopup", GrindPopup);
		Host.RegisterPrefab("MixPopup", MixPopup);
		Host.RegisterPrefab("PillPopup", PillPopup);
		RegisterPresent();
		LevelScene s = Level2(true);
		// After one step the tool bar is still hidden; it shows only once the opening story has
		// been told.
		Host.Step();
		Assert.False(s.tools["SwabTool"].gameObject.activeInHierarchy);
		s.TellStory(s.View<Level2.GameViewController>().startStory);
		Assert.True(Printed("[particle] play flash"));
		Assert.True(Printed("[particle] play particle"));
		Assert.True(Printed("[audio] play BGM/bgm_getting_herbs"));
		Assert.True(Printed("[audio] play BGM/BGM_LV2game_story"));
		// The flash keeps playing until the 5 s wait has passed.
		Assert.False(Printed("[particle] stop flash"));
		Host.Wait(5f);
		Assert.True(Printed("[particle] stop flash"));
		Assert.True(s.tools["SwabTool"].gameObject.activeInHierarchy);

		PlaySwab(s);
		Assert.True(Done(s, "SwabTool"));
		PlayHerb(s);
		Assert.True(Done(s, "HerbTool"));
		Open(s, "GrindTool");
		DragTo(Find<GrindController>().MagicTool, 5f);
		Host.Wait(1.5f);
		Assert.True(Done(s, "GrindTool"));
		PlayMix(s);
		Assert.True(Done(s, "MixTool"));
		Assert.True(Printed("[audio] play handle"));
		PlayPill(s);
		Assert.True(Done(s, "PillTool"));
		// All five tools are done, yet the level only ends with the finish story.
		Assert.False(Printed("[audio] play UI/all_done"));

		s.TellStory(s.View<Level2.GameViewController>().finishStory);
		Assert.True(Printed("[particle] play pillFlash"));
		Assert.True(Printed("[audio] play BGM/bgm_43_44"));
		Assert.True(Printed("[audio] play UI/all_done"));
		Assert.True(Printed("[particle] play leveldone"));
		Host.Wait(2.5f);
		Assert.NotNull(Find<PresentPopupController>());
		// Finishing Level 2 raises the unlocked map level to 3.
		Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
	}

	// ---- scene lock, level end, interstitial ----

	static void RegisterLock()
	{
		// This lock popup gets a RectTransform, unlike the plain object registered in Level 1's
		// test, because the test checks that it is parented to the canvas.
		Host.RegisterPrefab("SceneLocked", () => new GameObject("SceneLocked", typeof(RectTransform)).AddComponent<ScenLockedController>().gameObject);
	}

	[Fact]
	public void SceneLock_ALockedLevelStartsOnlyAfterItIsUnlocked()
	{
		RegisterLock();
		LevelScene s = Level2(false);
		Level2.GameViewController v = s.View<Level2.GameViewController>();
		Host.Wait(1f);
		Assert.Equal(s.canvas.transform, Find<ScenLockedController>().transform.parent);
		// An unlock event for something else leaves the level locked.
		UnlockManager.instance.SaveMapSceneUnlocked("Level3");
		Messenger.DispatchEvent(GameManager.EVENT_UNLOCK_LEVEL);
		Host.Wait(1f);
		Assert.NotNull(Find<ScenLockedController>());
		Assert.False(v.preLoaded);
		Assert.False(Printed("[particle] play flash"));

		// The paid store records the level and announces it.
		UnlockManager.instance.SaveMapSceneUnlocked("Level2");
		Messenger.DispatchEvent(GameManager.EVENT_UNLOCK_LEVEL);
		Host.Wait(1f);
		Assert.Null(Find<ScenLockedController>());
		Assert.True(v.preLoaded);
		Assert.True(Printed("[particle] play flash"));
		NoErrors();

		// Unlocked beforehand (here by the level pack): the level starts at once.
		Host.Reset();
		RegisterLock();
		// Level2(false) does not record Level2, so here the unlock comes from SaveUnlockAllLevel
		// alone.
		UnlockManager.instance.SaveUnlockAllLevel();
		s = Level2(false);
		Host.Wait(1f);
		Assert.Null(Find<ScenLockedController>());
		Assert.True(Printed("[particle] play flash"));
		NoErrors();
	}

	[Fact]
	public void LevelComplete_ReplayedBehindTheFurthestLevelGoesStraightToTheMap()
	{
		Level1();
		Host.Wait(1f);
		// Replayed behind the furthest level, with all content bought: no advance, straight to the map.
		BasePageManager.sharedData.Remove("UnlockedMap");
		UnlockManager.instance.SetMapLevel(4);
		UnlockManager.instance.SaveUnlockAllContent();
		GamePageManager.gamePageInstance.SetLevelComplete();
		Host.Wait(1f);
		// BlockLayer2 is present after 1 s and gone by 2.5 s.
		Assert.NotNull(Host.Find("Canvas/BlockLayer2"));
		Host.Wait(1.5f);
		Assert.Null(Host.Find("Canvas/BlockLayer2"));
		// The map level stays at 4, no UnlockedMap entry is written, and the completion count
		// becomes 1.
		Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
		Assert.False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));
		Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
		Host.Wait(0.5f);
		// 0.5 s later the MapPage scene has been printed as loaded.
		Assert.True(Printed("[scene] MapPage"));
		NoErrors();
	}

	[Fact]
	public void Interstitial_PausesTheLevelWhileItShows()
	{
		LevelScene s = Level1();
		Host.Step();
		PluginManager.Instance.RaiseAdsShow(AdType.AdTypeInterstitial);
		// Showing an interstitial sets the time scale to 0 straight away, and the tool bar goes
		// hidden.
		Assert.Equal(0f, Time.timeScale);
		Host.Wait(1f);
		Assert.False(s.tools["ArmTool"].gameObject.activeInHierarchy);
		// Removing the interstitial restores a time scale of 1, and after a second the tool bar is
		// back.
		PluginManager.Instance.RaiseAdsRemove(AdType.AdTypeInterstitial);
		Assert.Equal(1f, Time.timeScale);
		Host.Wait(1f);
		Assert.True(s.tools["ArmTool"].gameObject.activeInHierarchy);

		// Other ads do not pause.
		PluginManager.Instance.RaiseAdsShow(AdType.SEVEN_CLICKS_FULL);
		Assert.Equal(1f, Time.timeScale);

		// Once the level is gone its handlers are too.
		Host.LoadScene("MapPage");
		PluginManager.Instance.RaiseAdsShow(AdType.AdTypeInterstitial);
		Assert.Equal(1f, Time.timeScale);
		NoErrors();
	}
}

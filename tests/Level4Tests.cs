/*
 * Plays Level 4 through a scripted host by frame stepping, clicking, dragging and waiting. Build
 * registers the three popup prefabs and, inside the LevelScene.Build callback, creates every
 * object the view controller reads. The tests then assert on Spine clip and attachment names,
 * panel positions and the "[audio]" and "[particle]" lines the host records. Until, Clip, Cloth,
 * Shown and Tap turn stepping and hierarchy lookups into short checks, and Measure, PlayPopup and
 * CloseEarly wrap the repeated ruler and popup moves. Every helper reads fields that Build
 * assigns, so each test calls Build first and then Host.Step before it interacts.
 */
using System;
using System.Linq;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 12: Level 4, the dress fitting, and the ShoePopup opened from its tool.
public class Level4Tests : GameTest
{
	/// <summary>
	/// Build splits this on commas only and adds each piece as a one-second Spine animation, so a
	/// name may contain spaces. Any clip that Clip() is asserted to equal must appear here, or the
	/// skeleton has nothing by that name to play.
	/// </summary>
	const string Clips = "1standby,2shoulder,2shoulderstandby,2shoulderover,3arm,3armstandby,3armover,4chest,4cheststandby," +
		"4chestover,5waist,5waiststandby,5waistover,6leg,6legstandby,6legover,7walk,8wedding veil11_7,9wedding veil2_5," +
		"10wedding veil3_7,11smallshoes74,11bigshoes73,11rightllshoes,8wedding veil1L_1_73,8wedding veil1L_2," +
		"10wedding veilS3_1_74,10wedding veilS3_2,9wedding veil2_1,9wedding veil2_2standby,8wedding veil11_3," +
		"8wedding veil11_4standby,10wedding veil3_3,10wedding veil3_4standby,8wedding veil1_5happy,8wedding veil1_6sad," +
		"10wedding veil3_5happy,10wedding veil3_6sad,9wedding veil2_3happy,9wedding veil2_4sad";
	/// <summary>
	/// Parallel to PartClips by index. Build lays out the groups in this order at x = -4 + 2i,
	/// giving -4, -2, 0, 2 and 4, and Measure(i) finds its group by Parts[i].
	/// </summary>
	static readonly string[] Parts = { "Shoulder", "Arm", "Chest", "Waist", "Leg" };
	/// <summary>
	/// Measure(i) expects PartClips[i] + "standby" while the ruler waits at part i. For example, i
	/// = 2 pairs the "Chest" group with "4cheststandby".
	/// </summary>
	static readonly string[] PartClips = { "2shoulder", "3arm", "4chest", "5waist", "6leg" };

	LevelScene s;
	Level4.GameViewController v;
	/// <summary>
	/// Kept after Build so the tests can drag ShoeTool onto this position and check the Arrow child
	/// under it.
	/// </summary>
	Transform shoeTarget;

	/// <summary>
	/// Returns the story table header plus one Mom row with the voice path in the filePath column.
	/// For example, Csv("Vo/s4") is the start story whose "[audio] play Vo/s4" line the first test
	/// expects.
	/// </summary>
	static string Csv(string voice)
	{
		return "role,direction,animation,endAnimation,interaction,filePath,text,delay,soundEffects\nMom,Left,talk,,,"
			+ voice + ",Hello\n";
	}

	/// <summary>
	/// Only local y is set, so x and z are 0. The cast throws InvalidCastException if the created
	/// object's transform is not a RectTransform.
	/// </summary>
	static RectTransform Rect(string name, Transform parent, float y = 0)
	{
		GameObject go = LevelScene.UI(name, parent);
		go.transform.localPosition = new Vector3(0, y, 0);
		return (RectTransform)go.transform;
	}

	static GameObject Child(string name, Transform parent, Vector3 local, bool active = true)
	{
		GameObject go = new GameObject(name);
		// With worldPositionStays false, the local position set next is measured from the parent.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = local;
		// Passing active = false creates the hidden markers (Arrow, magnifier, number1..5) whose
		// activation the tests wait on.
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// The Action is wrapped in a lambda so it can be added as a UnityAction listener.
	/// </summary>
	static Button Btn(string name, Transform parent, Action click)
	{
		Button b = LevelScene.UI(name, parent).AddComponent<Button>();
		b.onClick.AddListener(() => click());
		return b;
	}

	/// <summary>
	/// Each Host request for name runs this factory, so every opening gets a fresh root with a
	/// hand, a done particle and whatever fill adds. Fill must create a child named "Touch" that
	/// carries a SpriteTouch, or the Find on the last step returns null and throws.
	/// </summary>
	static void Popup<T>(string name, Action<T, Transform> fill) where T : BasePopUp
	{
		Host.RegisterPrefab(name, () => {
			GameObject root = new GameObject(name, typeof(RectTransform));
			T p = root.AddComponent<T>();
			p.handClickTip = LevelScene.UI("Hand", root.transform);
			// The hand starts hidden; PlayPopup and CloseEarly wait for it to turn on before each
			// tap.
			p.handClickTip.SetActive(false);
			// Naming the particle name + "Done" yields printed lines such as "[particle] play
			// BeltPopupDone".
			p.doneParticle = Child(name + "Done", root.transform, Vector3.zero).AddComponent<ParticleSystem>();
			fill(p, root.transform);
			// The popup's touch starts disabled.
			root.transform.Find("Touch").GetComponent<SpriteTouch>().touchEnable = false;
			return root;
		});
	}

	/// <summary>
	/// Creates a slot with `displays` SpriteRenderer children named D0 to D(n-1), all placed at the
	/// parent's origin.
	/// </summary>
	static Bone2D.Slot Slot(Transform parent, int displays)
	{
		Bone2D.Slot slot = Child("Slot", parent, Vector3.zero).AddComponent<Bone2D.Slot>();
		for (int i = 0; i < displays; i++)
			Child("D" + i, slot.transform, Vector3.zero).AddComponent<SpriteRenderer>();
		return slot;
	}

	// The Level4 scene as its inspector would wire it; the map stands at level 4, which is unlocked.
	void Build()
	{
		// Unlocks the Level4 map scene at map level 4. The first test then expects unlock level 5
		// and one completed level after the finish.
		UnlockManager.instance.SaveMapSceneUnlocked("Level4");
		UnlockManager.instance.SetMapLevel(4);
		Host.RegisterPrefab("PresentPopup", () => LevelScene.UI("PresentPopup", null).AddComponent<PresentPopupController>().gameObject);
		Popup<BeltPopup>("BeltPopup", (p, t) => {
			p.beltTouch = Child("Touch", t, Vector3.zero).AddComponent<SpriteTouch>();
			for (int i = 0; i < 4; i++) {
				p.beltSlots[i] = Slot(t, 1);
				// All four belt slots start with alpha 0.
				p.beltSlots[i].color = new Color(1, 1, 1, 0);
			}
		});
		Popup<BowPopup>("BowPopup", (p, t) => {
			p.bowTouch = Child("Touch", t, Vector3.zero).AddComponent<SpriteTouch>();
			p.bowSlot = Slot(t, 5);
		});
		Popup<ShoePopup>("ShoePopup", (p, t) => {
			p.shoeTouch = Child("Touch", t, Vector3.zero).AddComponent<SpriteTouch>();
			p.bowSlot = Slot(t, 2);
			// The shoe slot starts at -1. The shoe test expects 0 once the hand shows and 1 after
			// two taps.
			p.bowSlot.displayIndex = -1;
		});
		// No tool names are passed, unlike Level5. The ruler and shoe tools are built by hand in
		// this callback.
		s = LevelScene.Build<Level4.LevelPageManager, Level4.GameViewController, Level4.GameUIController>(new string[0], sc => {
			v = sc.View<Level4.GameViewController>();
			Transform ui = sc.canvas.transform;
			v.startStory = sc.Story<Level4.LevelStartStory>("StartStory", Csv("Vo/s4"), "talk");
			v.finishStory = sc.Story<Level4.LevelFinishStory>("FinishStory", Csv("Vo/f4"), "talk");
			// The finish story starts disabled, and the first test tells it explicitly at the end.
			v.finishStory.enabled = false;
			v.btnStore = Rect("Store", ui);
			v.btnHome = Rect("Home", ui);
			v.btnMoregame = Rect("More", ui);

			Transform lines = Child("lineDragerContainer", v.container, Vector3.zero).transform;
			for (int i = 0; i < 5; i++) {
				// Groups sit one unit apart in a row at y 3.
				Transform g = Child(Parts[i], lines, new Vector3(-4 + 2 * i, 3, 0)).transform;
				// ruler2 starts with its sprite and collider disabled. Measure drags it to
				// targetPos once the ruler is laid, and expects its sprite enabled by then.
				GameObject r2 = Child("ruler2", g, new Vector3(0, -1, 0));
				r2.AddComponent<SpriteRenderer>().enabled = false;
				r2.AddComponent<CircleCollider2D>().enabled = false;
				r2.AddComponent<LineDrag>();
				Child("ruler3", g, Vector3.zero).AddComponent<SpriteRenderer>().enabled = false;
				// The target's Arrow starts inactive. Measure waits for it to turn on, which marks
				// the part as ready, and expects it off after the ruler is dropped.
				Child("Arrow", Child("rulerTarget", g, Vector3.zero).AddComponent<CircleCollider2D>().transform, Vector3.zero, false);
				// The magnifier sits under targetPos, one unit above the group, and Measure
				// expects it active after the line drag.
				Child("magnifier", Child("targetPos", g, new Vector3(0, 1, 0)).transform, Vector3.zero, false);
			}
			SkeletonData data = new SkeletonData();
			foreach (string c in Clips.Split(','))
				data.animations.Add(new Spine.Animation(c, 1f));
			// The skeleton has one slot, at index 0, which is the slot Cloth() reads. The default
			// skin gives it attachments cloth0 to cloth2, and the first test expects cloth2 after
			// Large plus M and cloth1 after Small plus M.
			data.slots.Add(new SlotData(0, "icon_cloth_2"));
			for (int i = 0; i < 3; i++)
				data.defaultSkin.AddAttachment(0, "cloth" + i, new Attachment("cloth" + i));
			v.dressArm = Child("Dress", v.container, Vector3.zero).AddComponent<SkeletonAnimation>();
			v.dressArm.Initialize(data);

			// RulerTool starts at zero scale. The first test expects it destroyed, so that it
			// compares equal to null, after the fifth measure.
			v.RulerTool = Rect("RulerTool", ui, -5).gameObject.AddComponent<CollisionTriggerTool>();
			v.RulerTool.gameObject.AddComponent<UGUIDrag>();
			v.RulerTool.transform.localScale = Vector3.zero;
			// Measure expects this "Tool" image's alpha to be 0 once the ruler has been laid on a
			// part.
			LevelScene.UI("Tool", v.RulerTool.transform).AddComponent<Image>();
			v.RulerTool.onHover.AddListener(v.OnRularHover);
			// The shoe target sits at (5, -1) and has a visible Arrow. The shoe drag is expected
			// to hide that Arrow.
			shoeTarget = Child("ShoeTarget", v.container, new Vector3(5, -1, 0)).transform;
			shoeTarget.gameObject.AddComponent<CircleCollider2D>();
			Child("Arrow", shoeTarget, Vector3.zero);
			v.ShoeTool = Rect("ShoeTool", ui, -5).gameObject.AddComponent<CollisionTriggerTool>();
			v.ShoeTool.transform.localPosition = new Vector3(3, -5, 0);
			// ShoeTool starts at zero scale, and the first test waits for it to reach Vector3.one
			// after all five measures.
			v.ShoeTool.transform.localScale = Vector3.zero;
			v.ShoeTool.gameObject.AddComponent<Image>();
			v.ShoeTool.gameObject.AddComponent<UGUIDrag>();
			// shoeTarget's collider is the only one the shoe tool checks against.
			v.ShoeTool.colliders = new Collider2D[] { shoeTarget.GetComponent<Collider2D>() };
			v.ShoeTool.onHover.AddListener(v.OnShoeHover);

			v.SizeNumberUI = Rect("SizeNumber", ui, 4);
			// The y scale starts at 0. The first test expects 1 after the start story and 0 again
			// once all parts are measured.
			v.SizeNumberUI.localScale = new Vector3(1, 0, 1);
			Transform numbers = Child("numberGroup", v.SizeNumberUI, Vector3.zero).transform;
			// Creates number1 to number5, all inactive; Measure(i) waits for number(i + 1).
			for (int i = 1; i <= 5; i++)
				Child("number" + i, numbers, Vector3.zero, false);
			v.SizeUI = Rect("SizeUI", ui, -20);
			Child("Mask", v.SizeUI, Vector3.zero);
			// The back button starts hidden, and the first test expects it to show after the right
			// shoe size.
			Btn("BackButton", v.SizeUI, v.ShowClothUI).gameObject.SetActive(false);
			v.SizeGroup = Child("Sizes", v.SizeUI, Vector3.zero).transform;
			foreach (string n in new string[] { "S", "M", "L" }) {
				GameObject b = LevelScene.UI(n, v.SizeGroup);
				// b is declared inside the loop, so each listener passes its own S, M or L object
				// to OnSizeClick.
				b.AddComponent<Button>().onClick.AddListener(() => v.OnSizeClick(b));
			}
			v.BottomUI = Rect("BottomUI", ui, -20);
			Child("Mask", v.BottomUI, Vector3.zero);
			Btn("Large", v.BottomUI, v.OnClothLargeBtnClick);
			Btn("Small", v.BottomUI, v.OnClothSmallBtnClick);
			Btn("Normal", v.BottomUI, v.OnClothNormalBtnClick);
			// Evaluate and FinishBtn start at zero scale. The tests wait for scale one before
			// tapping Happy, Sad or the finish button.
			v.Evaluate = Rect("Evaluate", ui);
			v.Evaluate.localScale = Vector3.zero;
			Btn("Happy", v.Evaluate, () => v.OnClickEvaluate(true));
			Btn("Sad", v.Evaluate, () => v.OnClickEvaluate(false));
			v.FinishBtn = Rect("FinishBtn", ui).gameObject.AddComponent<UITouchScale>();
			v.FinishBtn.transform.localScale = Vector3.zero;
			v.BeltTouch = Child("Belt", v.container, new Vector3(0, 1, 0)).AddComponent<SpriteTouch>();
			v.BowTouch = Child("Bow", v.container, new Vector3(0, 2, 0)).AddComponent<SpriteTouch>();
			// Both touches start disabled. PlayPopup and CloseEarly wait until the view enables
			// the matching one.
			v.BeltTouch.touchEnable = v.BowTouch.touchEnable = false;
			v.BlingParticle = Child("Bling", v.container, Vector3.zero).AddComponent<ParticleSystem>();
			v.changeClohPath = Path("ClothPath");
			v.changeClohPath2 = Path("ClothPath2");
		});
	}

	/// <summary>
	/// Reads v.container, so it can only run inside the Build callback after the view has been
	/// assigned. Each path gets one waypoint at (1, 1, 0) plus a ParticleSystem on the same object.
	/// </summary>
	DOTweenPath Path(string name)
	{
		GameObject go = Child(name, v.container, Vector3.zero);
		go.AddComponent<ParticleSystem>();
		DOTweenPath p = go.AddComponent<DOTweenPath>();
		p.wps.Add(new Vector3(1, 1, 0));
		return p;
	}

	/// <summary>
	/// Steps at most seconds * 60 frames and stops early once done holds; the default 8 s allows up
	/// to 480 steps. done is checked once more afterwards, so a timeout fails the test instead of
	/// silently passing.
	/// </summary>
	static void Until(Func<bool> done, float seconds = 8f)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++)
			Host.Step();
		Assert.True(done());
	}

	string Clip()
	{
		// Reads the clip on track 0. It throws if nothing is playing there.
		return v.dressArm.AnimationState.GetCurrent(0).Animation.name;
	}

	string Cloth()
	{
		Attachment a = v.dressArm.skeleton.slots.Items[0].Attachment;
		// Returns null when slot 0 shows no attachment.
		return a == null ? null : a.Name;
	}

	/// <summary>
	/// A panel counts as shown only when its anchored y is exactly 270 and its Mask child is
	/// inactive. Panels are built at y -20, so the exact comparison needs the move to land on 270.
	/// </summary>
	static bool Shown(RectTransform panel)
	{
		return panel.anchoredPosition.y == 270 && !panel.Find("Mask").gameObject.activeSelf;
	}

	void Tap(string path)
	{
		// Every tapped path is relative to the canvas root, for example "SizeUI/Sizes/M".
		Host.Click("Canvas/" + path);
	}

	// Waits for the ruler to be offered at the part, lays it there and drags its line to the end.
	void Measure(int i)
	{
		Transform g = v.container.Find("lineDragerContainer/" + Parts[i]);
		Transform target = g.Find("rulerTarget");
		// The Arrow under the target marks the part as ready for the ruler, and the skeleton must
		// then be in that part's standby clip.
		Until(() => target.Find("Arrow").gameObject.activeSelf);
		Assert.Equal(PartClips[i] + "standby", Clip());
		Host.Drag(v.RulerTool.gameObject, target.position);
		Assert.False(target.Find("Arrow").gameObject.activeSelf);
		Host.Wait(0.5f);
		// After half a second, the used target's collider is expected to have left
		// RulerTool.colliders.
		Assert.DoesNotContain(target.GetComponent<Collider2D>(), v.RulerTool.colliders);
		GameObject ruler2 = g.Find("ruler2").gameObject;
		Assert.True(ruler2.GetComponent<SpriteRenderer>().enabled);
		Assert.True(g.Find("ruler3").GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(0f, v.RulerTool.transform.Find("Tool").GetComponent<Image>().color.a);
		Host.Drag(ruler2, g.Find("targetPos").position);
		Assert.True(g.Find("targetPos/magnifier").gameObject.activeSelf);
		GameObject number = v.SizeNumberUI.Find("numberGroup/number" + (i + 1)).gameObject;
		// The size number is still hidden right after the line drag and is only expected to appear
		// later, so it is waited on.
		Assert.False(number.activeSelf);
		Until(() => number.activeSelf);
	}

	// Opens the popup by its touch and taps its touch until it closes.
	void PlayPopup(SpriteTouch opener, string name, int taps)
	{
		Until(() => opener.touchEnable);
		// Before the click, the shared HandClickTip must stand on the opener to within 1e-3.
		Assert.True((opener.transform.position - s.canvas.transform.Find("HandClickTip").position).magnitude < 1e-3f);
		Host.Click(opener.gameObject);
		// Opening the popup disables its opener.
		Assert.False(opener.touchEnable);
		GameObject popup = Host.Find("Canvas/" + name);
		Assert.NotNull(popup);
		GameObject touch = popup.transform.Find("Touch").gameObject;
		for (int i = 0; i < taps; i++) {
			// Each tap waits for the popup's hand hint to show again.
			Until(() => popup.transform.Find("Hand").gameObject.activeSelf);
			Host.Click(touch);
		}
		// A destroyed Unity object compares equal to null through UnityEngine.Object's ==
		// operator, so this waits for the popup to be destroyed.
		Until(() => popup == null);
	}

	[Fact]
	public void Level4PlaysThroughFromMeasuringToTheLevelComplete()
	{
		Build();
		Host.Step();
		// This line must be printed after just one step.
		Assert.True(Printed("[audio] play UI/RopeSwing"));
		s.TellStory(v.startStory);
		Assert.True(Printed("[audio] play Vo/s4"));
		Host.Wait(0.6f);
		// Once the start story has run for 0.6 s, the More button is expected at anchored y -60.
		Assert.Equal(-60f, v.btnMoregame.anchoredPosition.y);
		Assert.Equal(1f, v.SizeNumberUI.localScale.y);

		for (int i = 0; i < 5; i++)
			Measure(i);
		Until(() => v.ShoeTool.transform.localScale == Vector3.one);
		// The ruler tool is expected to be destroyed by now.
		Assert.True(v.RulerTool == null);
		Assert.Equal(0f, v.SizeNumberUI.localScale.y);
		Assert.Equal("1standby", Clip());
		Assert.True(s.canvas.transform.Find("HandTip").gameObject.activeSelf);

		Host.Drag(v.ShoeTool.gameObject, shoeTarget.position);
		Assert.False(shoeTarget.Find("Arrow").gameObject.activeSelf);
		Assert.False(s.canvas.transform.Find("HandTip").gameObject.activeSelf);
		Until(() => Shown(v.SizeUI));
		Host.Wait(1f);
		Assert.True(Printed("[audio] play Vo/70"));
		// Wrong shoe sizes play their joke and offer the sizes again; M fits.
		string[] jokes = { "S", "Vo/74", "11smallshoes74", "L", "Vo/73", "11bigshoes73" };
		for (int i = 0; i < jokes.Length; i += 3) {
			Tap("SizeUI/Sizes/" + jokes[i]);
			Assert.False(Shown(v.SizeUI));
			Assert.True(Printed("[audio] play " + jokes[i + 1]));
			Assert.Equal(jokes[i + 2], Clip());
			Assert.Equal("cloth0", Cloth());
			Until(() => Shown(v.SizeUI));
			// After a wrong size only SizeUI comes back, not BottomUI.
			Assert.False(Shown(v.BottomUI));
		}
		Tap("SizeUI/Sizes/M");
		Assert.Equal("11rightllshoes", Clip());
		Until(() => Shown(v.BottomUI));
		Assert.True(v.SizeUI.Find("BackButton").gameObject.activeSelf);

		// The large dress: S is not offered, M walks in and waits for the belt.
		Tap("BottomUI/Large");
		Assert.False(Shown(v.BottomUI));
		Until(() => Shown(v.SizeUI));
		// For the large dress S is hidden and L is offered.
		Assert.False(v.SizeGroup.Find("S").gameObject.activeSelf);
		Assert.True(v.SizeGroup.Find("L").gameObject.activeSelf);
		Tap("SizeUI/Sizes/M");
		Assert.Equal("cloth2", Cloth());
		Assert.Equal("7walk", Clip());
		Assert.True(Printed("[audio] play walk"));
		PlayPopup(v.BeltTouch, "BeltPopup", 4);
		Assert.True(Printed("[particle] play BeltPopupDone"));
		Assert.True(Printed("[particle] play Bling"));
		Assert.Equal("8wedding veil11_3", Clip());
		Until(() => v.Evaluate.localScale == Vector3.one);
		Assert.Equal("8wedding veil11_4standby", Clip());
		Tap("Evaluate/Happy");
		Assert.Equal("8wedding veil1_5happy", Clip());
		Assert.True(Printed("[audio] play Vo/71"));
		// After the happy evaluation, BottomUI returns and FinishBtn reaches full scale together.
		Until(() => Shown(v.BottomUI) && v.FinishBtn.transform.localScale == Vector3.one);
		Assert.Equal(Vector3.zero, v.Evaluate.localScale);

		// The small dress: L is not offered, M walks in from the large one and waits for the bow.
		Tap("BottomUI/Small");
		Until(() => Shown(v.SizeUI));
		Assert.True(v.SizeGroup.Find("S").gameObject.activeSelf);
		Assert.False(v.SizeGroup.Find("L").gameObject.activeSelf);
		Tap("SizeUI/Sizes/M");
		Assert.Equal("cloth1", Cloth());
		// For the small dress, M is expected to play "8wedding veil11_7".
		Assert.Equal("8wedding veil11_7", Clip());
		PlayPopup(v.BowTouch, "BowPopup", 4);
		Assert.Equal("10wedding veil3_3", Clip());
		Until(() => v.Evaluate.localScale == Vector3.one);
		Tap("Evaluate/Sad");
		Assert.Equal("10wedding veil3_6sad", Clip());
		Assert.True(Printed("[audio] play Vo/72"));
		Until(() => Shown(v.BottomUI));

		// The normal dress needs no size.
		Tap("BottomUI/Normal");
		Assert.Equal("10wedding veil3_7", Clip());
		Until(() => v.Evaluate.localScale == Vector3.one);
		// The normal dress never shows SizeUI.
		Assert.False(Shown(v.SizeUI));
		Assert.Equal("9wedding veil2_2standby", Clip());
		Tap("Evaluate/Happy");
		Assert.Equal("9wedding veil2_3happy", Clip());
		Until(() => Shown(v.BottomUI));

		Tap("FinishBtn");
		Assert.False(v.FinishBtn.gameObject.activeSelf);
		Assert.False(v.BottomUI.gameObject.activeSelf);
		// Only lines printed after this count are checked for walk and curtains sounds.
		int before = Host.Lines.Count;
		s.TellStory(v.finishStory);
		Assert.True(Printed("[audio] play Vo/f4"));
		Host.Wait(2.5f);
		Assert.True(Printed("[audio] play UI/all_done"));
		Assert.True(Printed("[particle] play leveldone"));
		// Finishing at map level 4 raises the unlocked level to 5.
		Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
		Assert.NotNull(Host.Find("Canvas/PresentPopup"));
		// Walk and curtain sounds still pending at the finish stay silent.
		Assert.DoesNotContain(Host.Lines.Skip(before), l => l == "[audio] play walk" || l == "[audio] play curtains");
		NoErrors();
	}

	[Fact]
	public void ShoePopupFromItsToolPutsTheShoeOnAndOffersTheEvaluation()
	{
		Build();
		// This test wires the click path by hand, since Build only hooks up OnShoeHover on
		// ShoeTool.
		UIToolCompleteCheck check = v.ShoeTool.gameObject.AddComponent<UIToolCompleteCheck>();
		check.clickTool = check.touchEnable = true;
		v.ShoeTool.onClick.AddListener(v.OnShoeClick);
		Host.Step();
		Host.Click(v.ShoeTool.gameObject);
		GameObject popup = Host.Find("Canvas/ShoePopup");
		Bone2D.Slot shoe = popup.GetComponent<ShoePopup>().bowSlot;
		GameObject touch = popup.transform.Find("Touch").gameObject;
		Until(() => popup.transform.Find("Hand").gameObject.activeSelf);
		Assert.Equal(0, shoe.displayIndex);
		Host.Click(touch);
		Host.Click(touch);
		// Two taps move the shoe display from 0 to 1, and the hand hint is then expected hidden.
		Assert.Equal(1, shoe.displayIndex);
		Assert.False(popup.transform.Find("Hand").gameObject.activeSelf);
		Assert.True(Printed("[particle] play tool_small"));
		Assert.True(Printed("[particle] play ShoePopupDone"));
		// Evaluate stays at zero scale while the popup is open and grows only after it is
		// destroyed.
		Assert.Equal(Vector3.zero, v.Evaluate.localScale);
		Until(() => popup == null);
		Until(() => v.Evaluate.localScale == Vector3.one);
		Assert.Contains(Host.Lines, l => l.StartsWith("[particle] play bigRandomParticle"));
		NoErrors();
	}

	[Fact]
	public void WrongDressSizesPlayTheirJokeAndFitAgainWithoutWalking()
	{
		Build();
		Host.Step();
		// As after the shoes.
		v.SizeUI.Find("BackButton").gameObject.SetActive(true);
		Tap("BottomUI/Large");
		Until(() => Shown(v.SizeUI));
		Tap("SizeUI/Sizes/L");
		// The wrong large size walks in first ("7walk") and then plays its joke clip a second
		// later.
		Assert.Equal("7walk", Clip());
		Host.Wait(1f);
		Assert.Equal("8wedding veil1L_1_73", Clip());
		Until(() => Shown(v.SizeUI));
		Assert.Equal("8wedding veil1L_2", Clip());
		Host.Wait(2f);
		Assert.True(Printed("[audio] play Vo/73"));
		Assert.True(Printed("[audio] play scared"));
		// A wrong size leaves the belt touch disabled.
		Assert.False(v.BeltTouch.touchEnable);

		Tap("SizeUI/BackButton");
		Until(() => Shown(v.BottomUI));
		Tap("BottomUI/Small");
		Until(() => Shown(v.SizeUI));
		Tap("SizeUI/Sizes/S");
		Assert.Equal("10wedding veilS3_1_74", Clip());
		Until(() => Shown(v.SizeUI));
		Assert.Equal("10wedding veilS3_2", Clip());
		Host.Wait(2f);
		Assert.True(Printed("[audio] play Vo/74"));
		Assert.False(v.BowTouch.touchEnable);
		// Still in the room: the right size needs no walk.
		Tap("SizeUI/Sizes/M");
		Assert.True(v.BowTouch.touchEnable);
		Assert.Equal("10wedding veilS3_2", Clip());
		Assert.Equal(Vector3.zero, v.Evaluate.localScale);
		NoErrors();
	}

	// Opens the popup, taps once, and closes it before it is done.
	void CloseEarly(SpriteTouch opener, string name)
	{
		Until(() => opener.touchEnable);
		Host.Click(opener.gameObject);
		GameObject popup = Host.Find("Canvas/" + name);
		Until(() => popup.transform.Find("Hand").gameObject.activeSelf);
		Host.Click(popup.transform.Find("Touch").gameObject);
		popup.GetComponent<BasePopUp>().Close();
		Until(() => popup == null);
	}

	[Fact]
	public void PopupsClosedBeforeTheyAreDoneLeaveTheirStepOpen()
	{
		Build();
		Host.Step();
		Tap("BottomUI/Large");
		Until(() => Shown(v.SizeUI));
		Tap("SizeUI/Sizes/M");
		CloseEarly(v.BeltTouch, "BeltPopup");
		// The early close re-enables the opener and leaves HandClickTip showing.
		Assert.True(v.BeltTouch.touchEnable);
		Assert.True(s.canvas.transform.Find("HandClickTip").gameObject.activeSelf);
		Tap("BottomUI/Small");
		Until(() => Shown(v.SizeUI));
		Tap("SizeUI/Sizes/M");
		CloseEarly(v.BowTouch, "BowPopup");
		Assert.True(v.BowTouch.touchEnable);
		Assert.True(s.canvas.transform.Find("HandClickTip").gameObject.activeSelf);
		// The shoe popup is opened directly through the view handler, with no tool click.
		v.OnShoeClick(v.ShoeTool);
		Host.Step();
		Host.Find("Canvas/ShoePopup").GetComponent<BasePopUp>().Close();
		Host.Wait(2f);
		// None of the three early closes may bring up the evaluation or play the Bling or
		// bigRandomParticle effects.
		Assert.Equal(Vector3.zero, v.Evaluate.localScale);
		Assert.False(Printed("[particle] play Bling"));
		Assert.DoesNotContain(Host.Lines, l => l.StartsWith("[particle] play bigRandomParticle"));
		NoErrors();
	}
}

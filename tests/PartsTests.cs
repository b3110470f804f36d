/*
 * Exercises the director's pause and resume counting, the UI show and hide effects, several small
 * scene parts, the two setting tools that wire tools to targets and armatures to dynamic assets,
 * and the GameUtils string, Spine and delay helpers. Each test builds its objects with Add, moves
 * the Host's clock with Host.Wait or Host.Step, drives input with Host.Click and Host.Drag, then
 * checks transforms, counters and printed lines. Most tests end by calling NoErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using GameUtils;
using Xunit;

// Jobs 21-25: the director, the UI effects, the small scene parts, the setting tools and GameUtils.
public class PartsTests : GameTest
{
	/// <summary>
	/// Counts how often the pause and resume overrides actually run, so the test can tell a nested
	/// event from one that reaches the director.
	/// </summary>
	class PauseCounter : Director
	{
		public int paused, resumed;
		public override void OnDirectorPause() { paused++; }
		public override void OnDirectorResume() { resumed++; }
	}

	/// <summary>
	/// Tweened floats rarely land exactly on their end value, so checks use a band; for example
	/// Near(1f, 0.995f) passes because the default band is 0.99 to 1.01.
	/// </summary>
	static void Near(float expected, float actual, float tolerance = 0.01f)
	{
		Assert.InRange(actual, expected - tolerance, expected + tolerance);
	}

	[Fact]
	public void Director_NestedPauseAndResumeReachItOnce()
	{
		PauseCounter d = Add<PauseCounter>("Director");
		Messenger.DispatchEvent("DIRECTOR_ON_PAUSE_EVENT");
		Messenger.DispatchEvent("DIRECTOR_ON_PAUSE_EVENT");
		// The second pause only nests, so paused stays 1; the first resume only undoes one level,
		// so resumed stays 0 until the second.
		Assert.Equal(1, d.paused);
		Messenger.DispatchEvent("DIRECTOR_ON_RESUME_EVENT");
		Assert.Equal(0, d.resumed);
		Messenger.DispatchEvent("DIRECTOR_ON_RESUME_EVENT");
		Assert.Equal(1, d.resumed);

		// A disabled director does not listen.
		d.enabled = false;
		Messenger.DispatchEvent("DIRECTOR_ON_PAUSE_EVENT");
		Assert.Equal(1, d.paused);
		NoErrors();
	}

	[Fact]
	public void Effects_ShowAndDisAppearEveryListeningEffect()
	{
		UIEffect late = Add<UIEffect>("Late");
		late.transform.localScale = new Vector3(2, 2, 2);
		late.delay = 0.5f;
		late.disappearDelay = 0.3f;
		int shown = 0, gone = 0;
		late.OnShowEnd += () => shown++;
		late.OnDisAppearEnd += () => gone++;
		// Shows at once, scaling another object, and hides at once.
		UIEffect quick = Add<UIEffect>("Quick");
		quick.effectTarget = new GameObject("QuickTarget").transform;
		// Opts out of the broadcast.
		UIEffect stays = Add<UIEffect>("Stays");
		stays.showDisAppearEffect = false;

		// At 0.4 s Late's 0.5 s delay has not passed, so it still sits at zero scale; by 1.1 s it
		// has grown back to its own starting scale of 2 rather than to one.
		Host.Wait(0.4f);
		Assert.Equal(Vector3.zero, late.transform.localScale);
		Host.Wait(0.7f);
		// Quick scales its effectTarget instead of itself, so the target reaches 1 while Quick's
		// own transform stays at one.
		Near(1f, quick.effectTarget.localScale.x);
		Assert.Equal(Vector3.one, quick.transform.localScale);
		Near(2f, late.transform.localScale.y);
		Assert.Equal(1, shown);

		// The broadcast hide makes Late wait its 0.3 s disappearDelay, so at 0.25 s it is still at
		// 2; by 0.85 s it and Quick's target are at zero, while Stays keeps 1.
		Effect.DisAppearUI();
		Host.Wait(0.25f);
		Near(2f, late.transform.localScale.x);
		Host.Wait(0.6f);
		Near(0f, late.transform.localScale.x);
		Near(0f, quick.effectTarget.localScale.x);
		Near(1f, stays.transform.localScale.x);
		Assert.Equal(1, gone);
		NoErrors();
	}

	[Fact]
	public void Parts_EyeShakeAndSperateToolMove()
	{
		// EyeFollowMouse: follows a held mouse inside its box, goes back when it is let go.
		EyeFollowMouse eye = Add<EyeFollowMouse>("Eye", new GameObject("Face").transform);
		// With Face at x 20 and the eye at local x 2, the world drag point x 12 lies to the left;
		// with radiusX 0.5, local x must stay between 1.5 and 1.8 and y at 3.
		eye.transform.parent.position = new Vector3(20, 0, 0);
		eye.transform.localPosition = new Vector3(2, 3, 0);
		eye.radiusX = 0.5f;
		// One frame runs first, so the eye has started before the drag input arrives.
		Host.Step();
		Host.Drag(eye.gameObject, new Vector3(12, 3, 0), 1f);
		Assert.InRange(eye.transform.localPosition.x, 1.5f, 1.8f);
		Near(3f, eye.transform.localPosition.y);
		Host.Wait(1f);
		Near(2f, eye.transform.localPosition.x);

		// ShakeEvent: a squash and stretch every `time` seconds until stopped.
		ShakeEvent shake = Add<ShakeEvent>("Shake");
		shake.time = 1f;
		shake.BeginShake();
		Host.Wait(1.2f);
		// With time 1, the shake is mid-squash at 1.2 s and back near 1 at 1.9 s. After StopShake
		// it stays at 1.
		Assert.True(shake.transform.localScale.x > 1.05f && shake.transform.localScale.y < 0.95f);
		Host.Wait(0.7f);
		Near(1f, shake.transform.localScale.x);
		shake.StopShake();
		Host.Wait(0.3f);
		Near(1f, shake.transform.localScale.x);
		// A mirrored one keeps its squash; the callback runs at the end.
		bool shaken = false;
		// Starting from a mirrored x of -1, the squash pushes x below -1.05. The single Shake has
		// not called back at 0.2 s, has called back by 0.9 s, and ends at -1.
		shake.transform.localScale = new Vector3(-1, 1, 1);
		shake.Shake(() => shaken = true);
		Host.Wait(0.2f);
		Assert.True(shake.transform.localScale.x < -1.05f && shake.transform.localScale.y < 0.95f);
		Assert.False(shaken);
		Host.Wait(0.7f);
		Assert.True(shaken);
		Near(-1f, shake.transform.localScale.x);

		// SperateTool: opens, moves apart to the target, works, and closes back where it began.
		SperateTool sep = Add<SperateTool>("Sperate");
		sep.left = (RectTransform)LevelScene.UI("Left", sep.transform).transform;
		sep.right = (RectTransform)LevelScene.UI("Right", sep.transform).transform;
		sep.left.anchoredPosition = new Vector2(-10, 0);
		sep.right.anchoredPosition = new Vector2(10, 0);
		// The odd starting angles let the reset check show that OnReset restores the exact pose
		// recorded before OnPick, not a fixed one.
		sep.left.localEulerAngles = new Vector3(0, 0, 123.5f);
		sep.right.localEulerAngles = new Vector3(0, 0, 55.7f);
		sep.OnPick();
		Host.Wait(0.6f);
		// Angles are read back from rotations, so they get a wider 0.1 band; OnPick turns Left to
		// 0 and Right to 180 within 0.6 s.
		Near(0f, sep.left.localEulerAngles.z, 0.1f);
		Near(180f, sep.right.localEulerAngles.z, 0.1f);
		bool moved = false, used = false;
		// The move takes between 0.4 and 0.6 s and ends with Left at x -48. OnUse then finishes
		// within 2.6 s with Right at 128.
		sep.OnMoveToTarget(() => moved = true);
		Host.Wait(0.4f);
		Assert.False(moved);
		Host.Wait(0.2f);
		Assert.True(moved);
		Near(-48f, sep.left.anchoredPosition.x);
		sep.OnUse(() => used = true);
		Host.Wait(2.6f);
		Assert.True(used);
		Near(128f, sep.right.anchoredPosition.x);
		sep.OnReset();
		Host.Wait(0.6f);
		Near(-10f, sep.left.anchoredPosition.x);
		Near(10f, sep.right.anchoredPosition.x);
		Near(123.5f, sep.left.localEulerAngles.z, 0.1f);
		Near(55.7f, sep.right.localEulerAngles.z, 0.1f);
		NoErrors();
	}

	[Fact]
	public void Parts_TouchToolAndTriggerTarget()
	{
		// TouchTool: its button ignores taps until touch is enabled.
		TouchTool tool = Add<TouchTool>("TouchTool");
		GameObject button = LevelScene.UI("Button", tool.transform);
		Image image = button.AddComponent<Image>();
		button.AddComponent<UITouchScale>();
		int touches = 0;
		tool.OnTouchDown = new UnityEvent();
		tool.OnTouchDown.AddListener(() => touches++);
		Host.Step();
		// After the first frame the button's Image stops taking raycasts, so the click is not
		// counted; SetTouchEnable(true) turns raycasts back on and the next click counts once.
		Assert.False(image.raycastTarget);
		Host.Click(button);
		Assert.Equal(0, touches);
		tool.SetTouchEnable(true);
		Assert.True(image.raycastTarget);
		Host.Click(button);
		Assert.Equal(1, touches);

		// TriggerTarget: raises its event once when a collider comes in.
		TriggerTarget target = Add<TriggerTarget>("Target");
		target.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
		CircleCollider2D ball = Add<CircleCollider2D>("Ball");
		// The ball starts at x 5, outside the target's box, so the first frame raises nothing.
		// Moving it to the origin makes the two overlap, and the event fires exactly once with the
		// ball.
		ball.transform.position = new Vector3(5, 0, 0);
		List<Collider2D> hits = new List<Collider2D>();
		target.OnTriggerEnter += c => hits.Add(c);
		Host.Step();
		Assert.Empty(hits);
		ball.transform.position = Vector3.zero;
		Host.Wait(0.1f);
		Assert.Equal(new Collider2D[] { ball }, hits);
		NoErrors();
	}

	/// <summary>
	/// Parents a draggable tool under the bar at y -3, below targets that sit on y 0.
	/// </summary>
	static CollisionTriggerTool DragTool(string name, Transform bar, float x)
	{
		CollisionTriggerTool t = Add<UGUIDrag>(name, bar).gameObject.AddComponent<CollisionTriggerTool>();
		t.transform.position = new Vector3(x, -3, 0);
		return t;
	}

	/// <summary>
	/// Places a box collider at (x, 0). With withArrow it adds the "Arrow" child that the setting
	/// picks up as the tool's dragging tip.
	/// </summary>
	static BoxCollider2D TargetCollider(string name, Transform parent, float x, bool withArrow)
	{
		BoxCollider2D c = Add<BoxCollider2D>(name, parent);
		c.transform.position = new Vector3(x, 0, 0);
		if (withArrow)
			new GameObject("Arrow").transform.SetParent(c.transform, false);
		return c;
	}

	[Fact]
	public void Settings_ToolTargetSettingWiresToolsToTargets()
	{
		ToolTargetSetting setting = Add<ToolTargetSetting>("setting");
		Transform bar = new GameObject("Bar").transform;
		Transform body = new GameObject("Body").transform;
		CollisionTriggerTool towel = DragTool("Towel", bar, -5);
		CollisionTriggerTool comb = DragTool("Comb", bar, 5);
		towel.startDragVoice = Resources.Load<AudioClip>("voice");
		BoxCollider2D face1 = TargetCollider("Face1", body, 0, true);
		BoxCollider2D face2 = TargetCollider("Face2", body, 3, true);
		BoxCollider2D hand = TargetCollider("Hand", body, 6, false);

		// The editor serializes the names as an empty array.
		setting.toolTargetNames = new string[0];
		setting.startCheck = true;
		// One frame with startCheck set makes the setting collect the tools and targets and clear
		// the flag; lists are compared sorted because the search order is not fixed.
		Host.Step();
		Assert.False(setting.startCheck);
		Assert.Equal(new string[] { "Comb", "Towel" }, setting.tools.Select(t => t.name).OrderBy(n => n).ToArray());
		Assert.Equal(3, setting.targets.Length);
		Assert.Equal(new string[] { "Face1", "Face2", "Hand" }, setting.checkedToolTargetNames.OrderBy(n => n).ToArray());

		// toolTargetNames started empty, so writing to it by tool index relies on the check having
		// resized it to one slot per tool. The asserts below show that "Face" matches both Face1
		// and Face2.
		for (int i = 0; i < setting.tools.Length; i++)
			setting.toolTargetNames[i] = setting.tools[i].name == "Towel" ? "Face" : "Hand";
		setting.startSetupToolsTarget = true;
		Host.Step();
		Assert.Equal(new Collider2D[] { face1, face2 }, towel.colliders.OrderBy(c => c.name).ToArray());
		Assert.Equal(new Transform[] { face1.transform.Find("Arrow"), face2.transform.Find("Arrow") },
			towel.draggingTips.OrderBy(t => t.parent.name).ToArray());
		// Setup clears the towel's startDragVoice. Hand has no Arrow child, so Comb gets its
		// collider but no dragging tips.
		Assert.True(towel.startDragVoice == null);
		Assert.Equal(new Collider2D[] { hand }, comb.colliders);
		Assert.Empty(comb.draggingTips);
		Assert.True(Printed("[log] Target设置完成!"));

		// The wired tool now finds its targets when dragged.
		List<Collider2D> hovered = new List<Collider2D>();
		towel.onHover.AddListener(t => hovered.Add(t.currentCollider));
		// Face2 sits at x 3, so dragging the towel to (3, 0) makes Face2 the last collider it
		// hovers.
		Host.Drag(towel.gameObject, new Vector3(3, 0, 0));
		Assert.Same(face2, hovered.Last());
		NoErrors();
	}

	/// <summary>
	/// Gives the armature one material per argument, each holding a 4x4 texture named from that
	/// argument, which is where the setting reads the asset names.
	/// </summary>
	static Bone2D.Armature Armature(string name, Transform parent, params string[] textures)
	{
		Bone2D.Armature arm = Add<Bone2D.Armature>(name, parent);
		arm.textureFrames.materials = textures.Select(t => {
			Material m = new Material();
			m.mainTexture = new Texture2D(4, 4);
			m.mainTexture.name = t;
			return m;
		}).ToArray();
		return arm;
	}

	[Fact]
	public void Settings_ImageLoadSettingSetsDynamicAssets()
	{
		// The loaded scene name becomes the folder of the path, so texture "hero" gives
		// "Resources/Level2/hero.png", and "old.png" keeps a single extension.
		Host.RegisterScene("Level2", () => { });
		Host.LoadScene("Level2");
		Texture2D hero = new Texture2D(8, 8);
		Host.RegisterAsset("Level2/hero", hero);
		Transform layer = Add<Native2DLayerScaler>("Layer").transform;
		Bone2D.Armature heroArm = Armature("HeroArm", layer, "hero");
		Bone2D.Armature oldArm = Armature("OldArm", LevelScene.UI("Group", layer).transform, "old.png");
		oldArm.gameObject.AddComponent<DynamicAsset>().url = "stale";
		Bone2D.Armature twoArm = Armature("TwoArm", layer, "a", "b");
		Add<Bone2D.Armature>("Outside");
		ImageLoadSetting setting = Add<ImageLoadSetting>("setting");
		setting.autoLoad = true;
		Host.Step();

		// Nothing to set before a search.
		setting.startSet = true;
		// Before any search the armature list is empty, so StartSet leaves its flag set. The
		// search finds the three armatures under Layer, including the one inside Group, and skips
		// Outside at the root.
		setting.StartSet();
		Assert.True(setting.startSet);
		setting.searchArmature = true;
		setting.StartSearch();
		Assert.False(setting.searchArmature);
		Assert.Equal(3, setting.armatures.Length);
		setting.StartSet();
		Assert.False(setting.startSet);

		DynamicAsset ast = heroArm.GetComponent<DynamicAsset>();
		Assert.Equal("Resources/Level2/hero.png", ast.url);
		Assert.True(ast.replaceMatTexture && ast.autoLoad);
		Assert.Same(heroArm.textureFrames.materials[0], ast.material);
		// OldArm's existing DynamicAsset is reused and its stale url overwritten, not duplicated.
		// TwoArm has two materials, so it is skipped and the log line is printed.
		Assert.Single(oldArm.GetComponents<DynamicAsset>());
		Assert.Equal("Resources/Level2/old.png", oldArm.GetComponent<DynamicAsset>().url);
		Assert.True(twoArm.GetComponent<DynamicAsset>() == null);
		Assert.True(Printed("[log] 动画: TwoArm 的material大于2，跳过，请重新导出动画！"));
		// The dynamic asset loads its texture on Start.
		Host.Step();
		Assert.Same(hero, heroArm.textureFrames.materials[0].mainTexture);
	}

	[Fact]
	public void GameUtils_StringSpineAndDelayCall()
	{
		// FormerPart cuts before the first separator and LatterPart after the last; true keeps the
		// separator. A separator at the start, a missing separator, or an empty separator all give
		// "".
		Assert.Equal("a", "a.b.c".FormerPart("."));
		Assert.Equal("a.", "a.b.c".FormerPart(".", true));
		Assert.Equal("c", "a.b.c".LatterPart("."));
		Assert.Equal(".c", "a.b.c".LatterPart(".", true));
		Assert.Equal("", ".b".FormerPart("."));
		Assert.Equal("", "abc".LatterPart("."));
		Assert.Equal("", "abc".FormerPart(""));
		Assert.Equal("HeLLo", "heLLo".FirstCharToUpper());
		Assert.Equal("", "".FirstCharToUpper());

		// idle lasts 1 s and walk 0.5 s. The hat slot defaults to red, with red and blue added as
		// attachments 0 and 1.
		SkeletonData data = new SkeletonData();
		data.animations.Add(new Spine.Animation("idle", 1f));
		data.animations.Add(new Spine.Animation("walk", 0.5f));
		data.slots.Add(new SlotData(0, "hat", "red"));
		data.defaultSkin.AddAttachment(0, "red", new Attachment("red"));
		data.defaultSkin.AddAttachment(0, "blue", new Attachment("blue"));
		SkeletonAnimation anim = Add<SkeletonAnimation>("Spine");
		anim.Initialize(data);

		// Play, then queue after the current loop.
		anim.PlayAnimation("idle", true);
		// CrossAnimation waits for idle's 1 s loop to end, so idle is still current at 0.9 s and
		// walk by 1.1 s.
		anim.CrossAnimation("walk");
		Host.Wait(0.9f);
		Assert.Equal("idle", anim.state.GetCurrent(0).Animation.name);
		Host.Wait(0.2f);
		Assert.Equal("walk", anim.state.GetCurrent(0).Animation.name);

		// The callback runs once, when the animation completes; one replaced before that never runs.
		int done = 0;
		anim.PlayAnimation("idle", () => done += 10);
		// The second play replaces the first before it completes, so the +10 callback never runs.
		// done becomes 1 after idle's 1 s, and the looping walk that follows does not call it
		// again.
		anim.PlayAnimation("idle", () => done++);
		Host.Wait(0.9f);
		Assert.Equal(0, done);
		Host.Wait(0.2f);
		Assert.Equal(1, done);
		anim.PlayAnimation("walk", true);
		Host.Wait(1.1f);
		Assert.Equal(1, done);

		// Slot display by index (-1 hides) and by name (null hides).
		Spine.Slot hat = anim.skeleton.Slots.Items[0];
		anim.ChangeSlotDisplay("hat", 1);
		Assert.Equal("blue", hat.Attachment.Name);
		anim.ChangeSlotDisplay("hat", -1);
		Assert.Null(hat.Attachment);
		anim.ChangeSlotDisplay("hat", "red");
		Assert.Equal("red", hat.Attachment.Name);
		anim.ChangeSlotDisplay("hat", (string)null);
		Assert.Null(hat.Attachment);
		// Index 2 is past the two attachments and "green" was never added, so both throw.
		Assert.Throws<Exception>(() => anim.ChangeSlotDisplay("hat", 2));
		Assert.Throws<Exception>(() => anim.ChangeSlotDisplay("hat", "green"));

		// DelayCall waits its (scaled) time.
		bool called = false;
		// The coroutine runs on the animation component; the 0.5 s delay is checked just before
		// and just after it ends.
		anim.StartCoroutine(Util.DelayCall(0.5f, () => called = true));
		Host.Wait(0.4f);
		Assert.False(called);
		Host.Wait(0.2f);
		Assert.True(called);
		NoErrors();
	}
}

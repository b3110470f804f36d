using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Builds what every level page finds by name (effects, "GameView", the "Canvas" with its tool bar
// and hands) plus the "BlockLayer2" prefab, as a level scene would hold them.
public class LevelScene
{
	public GameObject page;
	public GameObject gameView;
	public GameObject canvas;
	public Dictionary<string, CollisionTriggerTool> tools = new Dictionary<string, CollisionTriggerTool>();
	public BottomText bottomText;

	// extra runs inside the same build, before any Awake, to add the level's own objects.
	public static LevelScene Build<TPage, TView, TUI>(string[] toolNames, Action<LevelScene> extra = null)
		where TPage : GamePageManager where TView : BaseGameViewController where TUI : BaseGameUIController
	{
		LevelScene s = new LevelScene();
		Host.RegisterPrefab("BlockLayer2", () => new GameObject("BlockLayer2", typeof(RectTransform)));
		Host.Build(() => {
			foreach (string fx in new string[] { "leveldone", "tooldone_fullscreen", "tool_small", "BigParticle",
				"bigRandomParticle1", "bigRandomParticle2", "smallRandomParticle1", "smallRandomParticle2" })
				new GameObject(fx).AddComponent<ParticleSystem>();

			s.canvas = new GameObject("Canvas", typeof(RectTransform));
			s.canvas.tag = "Canvas";
			TUI ui = s.canvas.AddComponent<TUI>();
			ui.toolBar = UI("ToolBar", s.canvas.transform).transform;
			ui.bookBtn = UI("BookBtn", s.canvas.transform).transform;
			ui.handClickTip = UI("HandClickTip", s.canvas.transform).transform;
			ui.handTip = UI("HandTip", s.canvas.transform).transform;
			foreach (string name in toolNames) {
				GameObject t = UI(name, ui.toolBar);
				t.AddComponent<Image>();
				t.AddComponent<UGUIDrag>();
				UIToolCompleteCheck check = t.AddComponent<UIToolCompleteCheck>();
				check.clickTool = true;
				check.touchEnable = true;
				s.tools[name] = t.AddComponent<CollisionTriggerTool>();
				UI("Done", t.transform).SetActive(false);
			}

			s.gameView = new GameObject("GameView");
			TView view = s.gameView.AddComponent<TView>();
			view.baseUIController = ui;
			view.container = new GameObject("container").transform;
			view.container.SetParent(s.gameView.transform, false);
			view.bg = new GameObject("bg").transform;
			view.bg.SetParent(s.gameView.transform, false);

			s.page = new GameObject("Page");
			s.page.AddComponent<TPage>();
			if (extra != null)
				extra(s);
		});
		return s;
	}

	// An object at (x, y) under parent; a UI object when ui.
	public static GameObject Go(string name, Transform parent, float x, float y, bool ui = false)
	{
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	// A tool's target: a box collider with the "Arrow" the levels hide.
	public static BoxCollider2D Target(string name, Transform parent, float x, float y)
	{
		GameObject go = Go(name, parent, x, y);
		Go("Arrow", go.transform, 0, 0);
		return go.AddComponent<BoxCollider2D>();
	}

	public static GameObject UI(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return go;
	}

	// A story told from csv, with one armature "role" whose clips last a second each.
	public T Story<T>(string name, string csv, params string[] clips) where T : LevelStoryBase
	{
		if (bottomText == null) {
			bottomText = UI("BottomText", canvas.transform).AddComponent<BottomText>();
			bottomText.headIcon = UI("Head", bottomText.transform).AddComponent<Image>();
			bottomText.text = UI("Text", bottomText.transform).AddComponent<Text>();
			bottomText.nextButton = UI("Next", bottomText.transform).AddComponent<Button>();
		}
		GameObject go = new GameObject(name);
		T story = go.AddComponent<T>();
		story.bottomText = bottomText;
		story.dialogueCsv = new TextAsset(csv);
		Bone2D.Armature arm = new GameObject("role").AddComponent<Bone2D.Armature>();
		arm.transform.SetParent(go.transform, false);
		arm.anims = clips;
		arm.animLengths = new float[clips.Length];
		for (int i = 0; i < clips.Length; i++)
			arm.animLengths[i] = 1f;
		return story;
	}

	// Taps next whenever the subtitle bar offers it, until the story raised its end.
	public void TellStory(LevelStoryBase story)
	{
		bool ended = false;
		story.OnStoryEnd += () => ended = true;
		for (int i = 0; i < 200 && !ended; i++) {
			Host.Wait(0.5f);
			if (!ended && bottomText.nextButton.gameObject.activeInHierarchy)
				Host.Click(bottomText.nextButton.gameObject);
		}
	}

	public T View<T>() where T : BaseGameViewController
	{
		return gameView.GetComponent<T>();
	}
}

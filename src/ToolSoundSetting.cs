using UnityEngine;
using System;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// 工具音效，加锁批量设置
/// </summary>
[ExecuteInEditMode]
public class ToolSoundSetting : MonoBehaviour {
	[Header("工具音效，加锁批量设置")]
	[Space]
	public Transform[] searchParents;
	[Space]
	public Sprite adLockSprite;
	//加锁Sprite，批量设置时用
	[Space]
	private string toolPickClipPath = "UI/tools_picked";
	[Space]
	public List<CollisionTriggerTool> tools = new List<CollisionTriggerTool>();

	[Serializable]
	public class ToolData{
		public string toolName;
		public CollisionTriggerTool tool;
		[Header("【人声】")]
		public AudioClip pickVoClip;
		public string pickVoPath;
		[Header("【工具拖动中音效】")]
		public AudioClip dragingClip;
		public string dragingSoundPath;
		[HideInInspector]
		public AudioClip startDragClip;
		[HideInInspector]
		public string startDragSoundPath;
		public bool locked;
	}

	public List<ToolData> toolDatas = new List<ToolData>();

	void Start(){
		name = "[ToolSoundSetting]";
	}

}

using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class ToolTargetSetting : MonoBehaviour {
	public bool startCheck;
	public GameObject[] targets;
	public GameObject[] tools;
	public string[] toolTargetNames;
	public string[] checkedToolTargetNames;
	public bool startSetupToolsTarget;

	public Dictionary<string, int> toolTarget = new Dictionary<string, int>();

	// Use this for initialization
	void Start (){
		name = "[ToolTargetSetting]";
	}

	private void StartCheck(){
		startCheck = false;
		StartCheckTools();
		StartCheckTargets();
	}

	private void StartCheckTargets(){
		var colliders = FindObjectsOfType<Collider2D>();
		targets = new GameObject[colliders.Length];
		toolTarget.Clear();
		foreach(var c in colliders){
			var tName = c.name;
			var belongName = c.transform.parent != null ? c.transform.parent.name : string.Empty;
			var countIndex = 0;
			if(toolTarget.ContainsKey(tName)){
				countIndex = toolTarget[tName];
				toolTarget[tName] = ++countIndex;
			}else{
				toolTarget.Add(tName, countIndex);
			}
		}

		checkedToolTargetNames = toolTarget.Keys.ToArray();

		for ( int i = 0; i < targets.Length; i++){
			targets[i] = colliders[i].gameObject;
		}
	}

	private void StartCheckTools(){
		var tools = FindObjectsOfType<UGUIDrag>();
		if(toolTargetNames == null || toolTargetNames.Length != tools.Length){
			toolTargetNames = new string[tools.Length];
		}
		this.tools = new GameObject[tools.Length];

		foreach(var item in tools){
			var toptitle = item.transform.parent.name;
		};

		for ( int i = 0; i < this.tools.Length; i++){
			this.tools[i] = tools[i].gameObject;
		}
	}

	private void StartSetupToolTarget(){
		startSetupToolsTarget = false;
		for (int i = 0; i < tools.Length; i++){
			var t = tools[ i ].GetComponent<CollisionTriggerTool>();
			var tName	= toolTargetNames[i];
			if( t != null && tName != string.Empty){
				List<Collider2D> targetList = new List<Collider2D>();
				List<Transform> arrowList = new List<Transform>();
				foreach(var tg in targets){
					if(tg.name == tName || tg.name.Contains(tName) ){
						targetList.Add(tg.GetComponent<Collider2D>());
						var arrow = tg.transform.Find("Arrow");
						if(arrow != null){
							arrowList.Add(arrow);
						}
					}
				}
				t.colliders = targetList.ToArray();
				t.draggingTips = arrowList.ToArray();
				t.startDragVoice = null;
			}
		}
		Debug.Log ("Target设置完成!");
	}

	// Update is called once per frame
	void Update (){
		if( startCheck ){
			StartCheck();
		}

		if( startSetupToolsTarget ){
			StartSetupToolTarget();
		}
	}
}

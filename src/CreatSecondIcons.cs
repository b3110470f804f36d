using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
//NOTE：图标放入Atlas文件夹下，统一命名规则Name+_(n),n：01-16.图片读取
[ExecuteInEditMode]
public class CreatSecondIcons : MonoBehaviour {
	public string IconName;
	[Header("【二级图标】")]
	public Transform SecondIcons;
	[Header("【图集路径】")]
	public string AtlasPath = "Assets/_Game/Scenes/Level5/Texture";
	private string fileExtension = ".png";
	[Header("【图标缩放比例】")]
	public float Scale = 1f;
	[Header("【偏移】")]
	public Vector3 Offset = new Vector3();
	[Header("【旋转】")]
	public Quaternion Rotate = new Quaternion();
	public RefreshBarMode RefreshMode;
	[Header("【自动Check图标大小】")]
	public bool RefreshCheckIcon = true;
	[Header("【图标缩放比例】")]
	public float CheckScale = 1f;

	private int startIndex;
	private int endIndex = 16;

	List<Sprite> iconLists = new List<Sprite>();

	void Init() {
#if UNITY_EDITOR
		iconLists.Clear();
		for (int i = 0; i < endIndex; i++) {
			Texture2D icon = null;
			icon = UnityEditor.AssetDatabase.LoadAssetAtPath<Texture2D>(AtlasPath + "/" + IconName + "_" + string.Format("{0:D2}", i + 1) + fileExtension);
			Sprite sprite = UnityEditor.AssetDatabase.LoadAssetAtPath<Sprite>(AtlasPath + "/" + IconName + "_" + string.Format("{0:D2}", i + 1) + fileExtension);
			if (sprite != null)
				Debug.Log(sprite.name);
			//取消1，从0开始//规则要用大概命名
			if (i != 16) {
				if (icon != null) {
					iconLists.Add(sprite);
				}

			}
		}

		startIndex = RefreshMode.IconIndex - 1;
#endif
	}
	public void SecondIconsSet() {
#if UNITY_EDITOR
		Init();
		int x = 0;
		for (int i = 0; i < SecondIcons.childCount; i++) {
			if (SecondIcons.GetChild(i).gameObject.activeSelf) {
				Image icon = SecondIcons.GetChild(i).GetComponent<Image>();
				//Sprite图片改为可以设多个直接appen进icon的list【Sprite】里了
				if (x < iconLists.Count) {		//起始位置后面并不是填满的并不会空- -！
					icon.sprite = iconLists[x];
				}

				icon.rectTransform.transform.localPosition = Offset;
				icon.rectTransform.transform.localRotation = Rotate;

				x = x + 1;
			}
		}
#endif
	}
}

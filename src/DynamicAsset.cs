using UnityEngine;

/// <summary>
/// Loads a texture at run time. url is "Resources/<folder>/<name>.png"; with autoLoad it is loaded
/// on Start, and with replaceMatTexture it becomes material's main texture.
/// </summary>
public class DynamicAsset : MonoBehaviour
{
	public bool replaceMatTexture;
	public Material material;
	public string url;
	public bool autoLoad;

	void Start ()
	{
		if (!autoLoad)
			return;
		string path = url.Substring ("Resources/".Length);
		path = path.Substring (0, path.LastIndexOf ('.'));
		if (replaceMatTexture)
			material.mainTexture = Resources.Load<Texture2D> (path);
	}
}

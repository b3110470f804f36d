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
		if (autoLoad)
			Load ();
	}

	void Load ()
	{
		if (string.IsNullOrEmpty (url))
			return;
		string path = url;
		if (path.StartsWith ("Resources/"))
			path = path.Substring ("Resources/".Length);
		int dot = path.LastIndexOf ('.');
		if (dot > path.LastIndexOf ('/'))
			path = path.Substring (0, dot);
		Texture2D texture = Resources.Load<Texture2D> (path);
		if (texture == null) {
			Debug.LogWarning ("DynamicAsset: no texture at " + url);
			return;
		}
		if (replaceMatTexture && material != null)
			material.mainTexture = texture;
	}
}

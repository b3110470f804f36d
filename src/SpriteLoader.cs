using UnityEngine;

/// <summary>
/// Loads the speakers' portraits, Resources "Portraits/&lt;role&gt;".
/// </summary>
public static class SpriteLoader
{
	const string Folder = "Portraits/";

	public static Sprite LoadSprite (string name)
	{
		return Resources.Load<Sprite> (Folder + name);
	}
}

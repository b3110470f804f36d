using UnityEngine;

/// <summary>
/// Marks the scene root whose children hold the armatures (ImageLoadSetting searches under it).
/// </summary>
public class Native2DLayerScaler : MonoBehaviour
{
}

using System;

/// <summary>
/// How CreatSecondIcons refreshes a bar; only its editor code reads it.
/// </summary>
[Serializable]
public class RefreshBarMode
{
}

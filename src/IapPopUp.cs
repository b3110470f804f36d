using UnityEngine;

/// <summary>
/// The shop popup. Locked icons name the product that unlocks them.
/// </summary>
public class IapPopUp : BasePopUp
{
	public enum IapShopType
	{
		Full_Decora,
		Full_Level
	}
}

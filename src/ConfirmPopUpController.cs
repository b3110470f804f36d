using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// A yes/no dialog in two looks, the prefabs "ConfirmPopUp" and "ConfirmPopUp2". The answer goes
/// to the callback, then the dialog closes.
/// </summary>
public class ConfirmPopUpController : MonoBehaviour
{
	/// <summary>
	/// The dialog showing now; null when none is.
	/// </summary>
	public static ConfirmPopUpController instance;

	public Text txtInfo;
	public Button yes;
	public Button no;

	Action<bool> m_onResult;

	public static ConfirmPopUpController CreateAlert ()
	{
		return Create ("ConfirmPopUp");
	}

	public static ConfirmPopUpController CreateAlert2 ()
	{
		return Create ("ConfirmPopUp2");
	}

	static ConfirmPopUpController Create (string prefabName)
	{
		ConfirmPopUpController alert = Instantiate (Resources.Load<ConfirmPopUpController> (prefabName), GameObject.FindWithTag ("Canvas").transform);
		alert.name = prefabName;
		alert.transform.SetAsLastSibling ();
		instance = alert;
		return alert;
	}

	void Awake ()
	{
		yes.onClick.AddListener (OnYes);
		no.onClick.AddListener (OnNo);
	}

	public void Show (string message, Action<bool> onResult)
	{
		m_onResult = onResult;
		txtInfo.text = message;
	}

	void OnYes ()
	{
		Answer (true);
	}

	void OnNo ()
	{
		Answer (false);
	}

	void Answer (bool result)
	{
		if (instance == this)
			instance = null;
		m_onResult (result);
		Destroy (gameObject);
	}
}

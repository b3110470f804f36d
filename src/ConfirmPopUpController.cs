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
	bool m_answered;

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
		ConfirmPopUpController prefab = Resources.Load<ConfirmPopUpController> (prefabName);
		if (prefab == null) {
			Debug.LogError ("ConfirmPopUpController: no prefab " + prefabName);
			return null;
		}
		GameObject canvas = GameObject.FindWithTag ("Canvas");
		ConfirmPopUpController alert = canvas != null ? Instantiate (prefab, canvas.transform) : Instantiate (prefab);
		alert.name = prefabName;
		alert.transform.SetAsLastSibling ();
		instance = alert;
		return alert;
	}

	void Awake ()
	{
		if (yes != null)
			yes.onClick.AddListener (OnYes);
		if (no != null)
			no.onClick.AddListener (OnNo);
	}

	public void Show (string message, Action<bool> onResult)
	{
		instance = this;
		m_onResult = onResult;
		if (txtInfo != null)
			txtInfo.text = message;
		gameObject.SetActive (true);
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
		if (m_answered)
			return;
		m_answered = true;
		if (instance == this)
			instance = null;
		if (m_onResult != null)
			m_onResult (result);
		Destroy (gameObject);
	}

	void OnDestroy ()
	{
		if (instance == this)
			instance = null;
	}
}

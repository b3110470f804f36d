using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The story's subtitle bar: the speaker's portrait on the left or the right, the line's text,
/// and a next button. Only its children are shown and hidden, so the bar itself stays findable.
/// </summary>
public class BottomText : MonoBehaviour
{
	public Image headIcon;
	public Text text;
	public Button nextButton;

	public event Action OnNextClick;

	float m_iconX;

	void Awake ()
	{
		nextButton.onClick.AddListener (OnNext);
		// The portrait's distance from the middle; a left speaker has it on the negative side.
		m_iconX = Mathf.Abs (headIcon.transform.localPosition.x);
		HideText ();
	}

	public void ShowText (string content, bool left)
	{
		text.text = content;
		text.gameObject.SetActive (true);
		Vector3 position = headIcon.transform.localPosition;
		position.x = left ? -m_iconX : m_iconX;
		headIcon.transform.localPosition = position;
		headIcon.gameObject.SetActive (headIcon.sprite != null);
		HideNext ();
	}

	public void HideText ()
	{
		text.text = string.Empty;
		text.gameObject.SetActive (false);
		headIcon.gameObject.SetActive (false);
		HideNext ();
	}

	public void ShowNext ()
	{
		nextButton.gameObject.SetActive (true);
	}

	public void HideNext ()
	{
		nextButton.gameObject.SetActive (false);
	}

	void OnNext ()
	{
		HideText ();
		OnNextClick ();
	}
}

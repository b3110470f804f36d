using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Plays the story's voice lines on one voice channel, with their subtitles on the BottomText bar.
/// A new line cuts the previous one; skipping the whole story ("EVENT_SKIP_TEXT") silences it.
/// </summary>
public class AudioHelper : MonoBehaviour
{
	const string EVENT_SKIP_TEXT = "EVENT_SKIP_TEXT";

	static AudioHelper m_instance;

	public static AudioHelper Instance {
		get {
			if (m_instance == null) {
				GameObject go = new GameObject ("AudioHelper");
				DontDestroyOnLoad (go);
				m_instance = go.AddComponent<AudioHelper> ();
			}
			return m_instance;
		}
	}

	AudioSource m_voice;
	Coroutine m_routine;

	AudioSource voice {
		get {
			if (m_voice == null) {
				m_voice = gameObject.AddComponent<AudioSource> ();
				m_voice.playOnAwake = false;
				m_voice.loop = false;
			}
			return m_voice;
		}
	}

	void Awake ()
	{
		Messenger.AddListener (EVENT_SKIP_TEXT, StopVoice);
	}

	void OnDestroy ()
	{
		Messenger.RemoveListener (EVENT_SKIP_TEXT, StopVoice);
	}

	/// <summary>
	/// A voice line with no subtitle, after delay seconds.
	/// </summary>
	public void PlaySoundEffect (string path, float volume, float delay)
	{
		StopVoice ();
		if (delay > 0f) {
			m_routine = StartCoroutine (DelayPlay (path, volume, delay));
		} else {
			Play (path, volume);
		}
	}

	IEnumerator DelayPlay (string path, float volume, float delay)
	{
		yield return new WaitForSeconds (delay);
		m_routine = null;
		Play (path, volume);
	}

	/// <summary>
	/// Plays the voice line and shows its text on the speaker's side (dir false: left). Returns the
	/// clip's length; onEnd is called when the voice has ended.
	/// </summary>
	public float PlaySoundEffectWithText (string path, string text, bool dir, Action onEnd)
	{
		StopVoice ();
		AudioClip clip = Play (path, 1f);
		FindObjectOfType<BottomText> ().ShowText (text, !dir);

		float length = clip.length;
		m_routine = StartCoroutine (CallAfter (length, onEnd));
		return length;
	}

	IEnumerator CallAfter (float time, Action callBack)
	{
		yield return new WaitForSeconds (time);
		m_routine = null;
		callBack ();
	}

	AudioClip Play (string path, float volume)
	{
		AudioClip clip = Resources.Load (path) as AudioClip;
		voice.clip = clip;
		voice.volume = volume;
		voice.Play ();
		return clip;
	}

	void StopVoice ()
	{
		if (m_routine != null) {
			StopCoroutine (m_routine);
			m_routine = null;
		}
		if (m_voice != null && m_voice.isPlaying)
			m_voice.Stop ();
	}
}

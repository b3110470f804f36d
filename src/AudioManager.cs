/*
 * Plays one-shot effects and music from Resources paths through a lazily made singleton that
 * survives scene loads. Each effect request gets a record that holds its path and volume, its
 * pending delay coroutine and, once it plays, an AudioSource drawn from a pool. Music keeps one
 * record per path, each with its own AudioSource, which is destroyed when that music stops. Music
 * volume is always the record's volume times bgMusicVolume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays sound effects and music loops from Resources paths. Created on first use on an object
/// that survives scene loads.
/// </summary>
public class AudioManager : MonoBehaviour
{
	static AudioManager m_instance;

	public static AudioManager Instance {
		get {
			// A destroyed instance also compares equal to null, so a new one is made.
			if (m_instance == null) {
				GameObject go = new GameObject ("AudioManager");
				DontDestroyOnLoad (go);
				m_instance = go.AddComponent<AudioManager> ();
			}
			return m_instance;
		}
	}

	class SoundEffect
	{
		public string path;
		public float volume;
		public AudioSource source;
		/// <summary>
		/// Non-null while the delay runs, and source stays null until then.
		/// </summary>
		public Coroutine pending;
	}

	class Music
	{
		public string path;
		public float volume;
		public AudioSource source;
	}

	List<SoundEffect> m_effects = new List<SoundEffect> ();
	List<Music> m_musics = new List<Music> ();
	/// <summary>
	/// Pooled effect sources; the pool grows as needed and is never shrunk.
	/// </summary>
	List<AudioSource> m_effectSources = new List<AudioSource> ();
	float m_bgMusicVolume = 1f;

	/// <summary>
	/// Scales the volume of every music loop, the playing ones too.
	/// </summary>
	public float bgMusicVolume {
		get { return m_bgMusicVolume; }
		set {
			m_bgMusicVolume = value;
			foreach (Music m in m_musics) {
				// The unscaled volume is kept, so 0.8 at a scale of 0.6 plays at 0.48 and returns
				// to 0.8 when the scale goes back to 1.
				m.source.volume = m.volume * m_bgMusicVolume;
			}
		}
	}

	public void PlaySoundEffect (string path, float volume = 1f, float delay = 0f)
	{
		Prune ();
		SoundEffect effect = new SoundEffect ();
		effect.path = path;
		effect.volume = volume;
		m_effects.Add (effect);
		if (delay > 0f) {
			effect.pending = StartCoroutine (DelayPlay (effect, delay));
		} else {
			Play (effect);
		}
	}

	IEnumerator DelayPlay (SoundEffect effect, float delay)
	{
		yield return new WaitForSeconds (delay);
		// Cleared first, so Prune treats the record as playing from here on.
		effect.pending = null;
		Play (effect);
	}

	void Play (SoundEffect effect)
	{
		effect.source = FreeEffectSource ();
		effect.source.clip = Resources.Load (effect.path) as AudioClip;
		effect.source.volume = effect.volume;
		effect.source.loop = false;
		effect.source.Play ();
	}

	/// <summary>
	/// Stops the effects of that path, the playing ones and the ones still waiting for their delay.
	/// </summary>
	public void StopSoundEffect (string path)
	{
		// Walks backwards so that RemoveAt does not skip entries.
		for (int i = m_effects.Count - 1; i >= 0; i--) {
			SoundEffect effect = m_effects [i];
			if (effect.path != path)
				continue;
			if (effect.pending != null)
				StopCoroutine (effect.pending);
			if (effect.source != null && effect.source.isPlaying)
				effect.source.Stop ();
			m_effects.RemoveAt (i);
		}
	}

	public void PlayMusic (string path, float volume = 1f, bool loop = true, bool _destroyOtherMusics = true)
	{
		if (_destroyOtherMusics) {
			// The music of the same path is kept so the check below can let it go on.
			for (int i = m_musics.Count - 1; i >= 0; i--) {
				if (m_musics [i].path != path)
					StopMusic (m_musics [i]);
			}
		}

		Music music = m_musics.Find (m => m.path == path);
		// A record whose source has stopped, for example after a non-looping play ended, is reused
		// and started again from the start.
		if (music != null && music.source.isPlaying) {
			// Already playing: keeps on without restarting.
			music.volume = volume;
			music.source.volume = volume * m_bgMusicVolume;
			music.source.loop = loop;
			return;
		}

		if (music == null) {
			music = new Music ();
			music.path = path;
			music.source = gameObject.AddComponent<AudioSource> ();
			music.source.playOnAwake = false;
			m_musics.Add (music);
		}
		music.volume = volume;
		music.source.clip = Resources.Load (path) as AudioClip;
		music.source.loop = loop;
		music.source.volume = volume * m_bgMusicVolume;
		music.source.Play ();
	}

	public void StopMusicByPath (string path)
	{
		for (int i = m_musics.Count - 1; i >= 0; i--) {
			if (m_musics [i].path == path)
				StopMusic (m_musics [i]);
		}
	}

	void StopMusic (Music music)
	{
		if (music.source.isPlaying)
			music.source.Stop ();
		// Removing the record too means the next PlayMusic of this path builds a fresh source.
		Destroy (music.source);
		m_musics.Remove (music);
	}

	// Forgets effects that have finished playing.
	void Prune ()
	{
		for (int i = m_effects.Count - 1; i >= 0; i--) {
			SoundEffect effect = m_effects [i];
			if (effect.pending == null && !effect.source.isPlaying)
				m_effects.RemoveAt (i);
		}
	}

	AudioSource FreeEffectSource ()
	{
		foreach (AudioSource source in m_effectSources) {
			// Finished records that Prune has not yet dropped still hold their sources, and a
			// delayed play reaches here without pruning, so those sources are not reused then.
			if (!source.isPlaying && !m_effects.Exists (e => e.source == source))
				return source;
		}
		AudioSource added = gameObject.AddComponent<AudioSource> ();
		added.playOnAwake = false;
		m_effectSources.Add (added);
		return added;
	}
}

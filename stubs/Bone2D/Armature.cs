// Stand-in for the Bone2D runtime (DragonBones-style armatures in Unity): Armature plays named clips of known lengths.
using System;
using UnityEngine;

namespace Bone2D
{
	[Serializable]
	public class TextureFrames
	{
		public Material[] materials = new Material[0];
	}

	public class Armature : MonoBehaviour
	{
		// Clip names and, at the same index, their lengths in seconds (given by whoever builds the armature).
		public string[] anims = new string[0];
		public float[] animLengths = new float[0];
		public TextureFrames textureFrames = new TextureFrames();

		Animator m_animator;
		int m_playing = -1;
		float m_time;
		Action m_onComplete;

		// Its speed scales the clip time (0 freezes the armature).
		public Animator animator
		{
			get {
				if (m_animator == null) {
					m_animator = GetComponent<Animator>();
					if (m_animator == null)
						m_animator = gameObject.AddComponent<Animator>();
				}
				return m_animator;
			}
		}

		// crossFade: a blend time; there are no poses to blend here, so the clip starts at once.
		public void PlayAnimation(string animName, Action onComplete = null, float crossFade = 0f)
		{
			int index = Array.IndexOf(anims, animName);
			if (index < 0)
				Debug.LogWarning("Armature " + name + " has no animation " + animName);
			Play(index, onComplete);
		}

		public void PlayAnimationByIndex(int index, Action onComplete = null)
		{
			if (index < 0 || index >= anims.Length) {
				Debug.LogWarning("Armature " + name + " has no animation at " + index);
				index = -1;
			}
			Play(index, onComplete);
		}

		// Starting a clip drops the callback of the one it replaces, uncalled.
		void Play(int index, Action onComplete)
		{
			m_playing = index;
			m_onComplete = index < 0 ? null : onComplete;
			m_time = 0f;
		}

		float Length(int index)
		{
			return index < animLengths.Length ? animLengths[index] : 0f;
		}

		// The clip ends when it has played its whole length at the animator's speed; its callback runs once then.
		void Update()
		{
			if (m_playing < 0)
				return;
			float step = Time.deltaTime * animator.speed;
			if (step <= 0f)
				return;
			m_time += step;
			if (m_time < Length(m_playing) || m_onComplete == null)
				return;
			Action callback = m_onComplete;
			m_onComplete = null;
			callback();
		}
	}
}

// Stand-in for the Bone2D runtime: a Slot shows one of its child displays and tints them.
using UnityEngine;
using UnityEngine.UI;

namespace Bone2D
{
	public class Slot : MonoBehaviour
	{
		[SerializeField] int m_displayIndex;
		[SerializeField] Color m_color = new Color(1f, 1f, 1f, 1f);

		// Every child of the slot is one display; setting the index activates that child only (-1: none).
		public int displayIndex
		{
			get { return m_displayIndex; }
			set {
				m_displayIndex = value;
				for (int i = 0; i < transform.childCount; i++)
					transform.GetChild(i).gameObject.SetActive(i == value);
			}
		}

		// The tint of the displays (their SpriteRenderers and UI Graphics, inactive ones too).
		public Color color
		{
			get { return m_color; }
			set {
				m_color = value;
				foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>(true))
					r.color = value;
				foreach (Graphic g in GetComponentsInChildren<Graphic>(true))
					g.color = value;
			}
		}
	}
}

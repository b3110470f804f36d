using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A brush dragged by its UGUIDrag over its painter. Each frame it moves over the painter while
/// dragged, the painted part grows by PaintStep; once all is painted OnCheckComplete is raised
/// (once). The "paint" loop plays while it paints.
/// </summary>
public class ScribbleCleanTool : MonoBehaviour
{
	const float PaintStep = 0.01f;
	const string PaintSound = "paint";

	public UGUIDrag drager;
	public RenderTexturePainter painter;
	public UnityEvent OnCheckComplete = new UnityEvent ();

	bool m_completed;
	bool m_painting;
	Vector3 m_lastPosition;

	void Awake ()
	{
		drager = GetComponent<UGUIDrag> ();
		m_lastPosition = transform.position;
	}

	void Update ()
	{
		Vector3 position = transform.position;
		bool moved = position != m_lastPosition;
		m_lastPosition = position;

		bool painting = !m_completed && drager.isDragging && painter.Covers (position);
		SetPainting (painting);
		if (!painting || !moved)
			return;

		painter.Paint (PaintStep);
		if (painter.coverage >= 1f) {
			m_completed = true;
			SetPainting (false);
			OnCheckComplete.Invoke ();
		}
	}

	void SetPainting (bool painting)
	{
		if (painting == m_painting)
			return;
		m_painting = painting;
		if (painting)
			AudioManager.Instance.PlayMusic (PaintSound, 1f, true, false);
		else
			AudioManager.Instance.StopMusicByPath (PaintSound);
	}

	public void SetDragEnable (bool enable)
	{
		drager.enabled = enable;
	}
}

/*
 * Moves the object toward the pointer while the left mouse button is held, keeping it inside a
 * rectangle of radiusX by radiusY around its starting local position, and eases it back to that
 * start once the button is released.
 */
using UnityEngine;

public class EyeFollowMouse : MonoBehaviour
{
	//初始的位置,眼睛的中心点
	Vector3 m_Pos;
	//四个方向的坐标
	private float m_MinX;
	private float m_MinY;
	private float m_MaxX;
	private float m_MaxY;

	//长宽
	public float radiusX = 1;
	public float radiusY = 1;

	public float followDamp = 2;
	public float backDamp = 10;

	void Start(){
		m_Pos = transform.localPosition;
		UpdateData();
	}

	void UpdateData()
	{
		m_MaxX=m_Pos.x+radiusX;
		m_MaxY=m_Pos.y+radiusY;
		m_MinX=m_Pos.x-radiusX;
		m_MinY=m_Pos.y-radiusY;
	}

	void Update()
	{
		// Bounds are rebuilt every frame, so radius changes made at runtime take effect.
		UpdateData();
		if (Input.GetMouseButton (0)) {
			Vector3 direction = Camera.main.ScreenToWorldPoint (Input.mousePosition) - transform.position;
			direction.z = 0;
			direction = direction.normalized;
			Vector3 goalPos = transform.localPosition + direction;

			goalPos.x = Mathf.Clamp (goalPos.x, m_MinX, m_MaxX);
			goalPos.y = Mathf.Clamp (goalPos.y, m_MinY, m_MaxY);
			goalPos.z = transform.localPosition.z;

			// Lerp factor is damp times deltaTime: followDamp 2 at 60 fps covers about 3.3% of the
			// remaining distance per frame.
			transform.localPosition = Vector3.Lerp (transform.localPosition, goalPos, followDamp * Time.deltaTime);
		} else {
			transform.localPosition = Vector3.Lerp (transform.localPosition, m_Pos, backDamp * Time.deltaTime);
		}
	}
}

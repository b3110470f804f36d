/*
 * Plays a 0.5 second squash-and-stretch when the logo is tapped (1.05×0.95, then 0.95×1.05, then
 * back to m_Scale) along with a button sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;


public class LogoController : MonoBehaviour,IPointerClickHandler {
	float m_Scale;
	// Use this for initialization
	void Start () {
		m_Scale = 1;
	}
	
	public void OnPointerClick (PointerEventData eventData)
	{
		// Disabling the component stops further clicks until the sequence completes and re-enables
		// it.
		enabled = false;
		Sequence seq = DOTween.Sequence ();
		seq.Append (transform.DOScale (new Vector3 (m_Scale + 0.05f, m_Scale - 0.05f, 1), 0.15f));
		seq.Append (transform.DOScale (new Vector3 (m_Scale - 0.05f, m_Scale + 0.05f, 1), 0.2f));
		seq.Append (transform.DOScale (new Vector3 (m_Scale, m_Scale, 1), 0.15f));
		seq.Play ();
		seq.OnComplete (()=>{
			enabled=true;
		});

		AudioManager.Instance.PlaySoundEffect("button",1,0);
	}
}

/*
 * Runs a three-stage arm care popup. Dragging the towel tool onto its target reveals the ribbon,
 * tapping the ribbon fades it out and starts the blood-spot stage, and tapping three spots one at
 * a time finishes it. Each stage enables only the next touch target and moves the hand tip to it.
 */
using UnityEngine;
using System.Collections;
using Bone2D;

public class ArmController : BasePopUp {
	public CollisionTriggerTool tool;
	public ParticleSystem p1;
	public ParticleSystem p2;
	public ParticleSystem p3;
	/// <summary>
	/// InitBloodTouch enables only the first entry that is not null, so destroyed spots pass the
	/// turn to the next one.
	/// </summary>
	public SpriteTouch[] bloodTouchs = new SpriteTouch[3];
	public Armature ribbonArm;
	public SpriteTouch ribbonTouch;
	public Bone2D.Slot RibbonSlot;

	int finishNum = 0;

	bool _isFinished;
	bool couldClose = true;

	void Awake()
	{
	}

	public void OnTowelHover(CollisionTriggerTool tool)
	{
		// Read now so that the callback places the particle at the collider the towel hovered,
		// whatever the tool points to later.
		Transform currentTarget = tool.currentCollider.transform;
		handUITip.gameObject.SetActive (false);
		CommonToolLogicManager.Instance.HandleMoveToTarget (tool, ()=>{
				Destroy(tool.gameObject);
				RibbonSlot.displayIndex = 0;
				ShowParticle(currentTarget.position);
				ribbonTouch.touchEnable = true;
				ShowHandClickTip(ribbonTouch.transform.position);
		});

	}
	
	public void OnRibbonTouch()
	{
		ribbonTouch.touchEnable = false;
		HideHandClickTip ();
		RibbonSlot.displayIndex = 1;
		ShowParticle(ribbonTouch.transform.position);
		// After 1 second the ribbon fades to clear over 0.3 seconds. Only then do the blood
		// particles start and the first spot become tappable.
		StartCoroutine (DelayCallFunc (1f, () => {
			CommonToolLogicManager.Instance.HandleArmatureAlphaChange (ribbonArm, Color.clear, 0.3f, () => {
				p1.Play ();
				p2.Play ();
				p3.Play ();
				InitBloodTouch ();
			});
		}));
	}

	public void OnTowelHover(SpriteTouch tool){
		tool.touchEnable = false;
		HideHandClickTip ();
		AudioManager.Instance.PlaySoundEffect("drop",1f,0);
		ShowParticle (tool.transform.position);
		tool.GetComponentInParent<Bone2D.Slot>().displayIndex = 1;
		Shake (tool.transform.parent.Find (tool.name), () => {}, 0.0007f, 1f);
		Destroy (tool.gameObject);
		// Destroy takes effect at frame end, so the 0.5 second delay lets this spot compare as
		// null and be skipped. The tool's transform stays readable on the next line.
		StartCoroutine (DelayCallFunc (0.5f, InitBloodTouch));
		tool.transform.parent.GetComponentInChildren<ParticleSystem> ().Stop ();
		finishNum ++;
		// Three taps, one per bloodTouchs entry, complete the popup.
		if(finishNum >= 3)
			OnComplete ();
	}

	void InitBloodTouch()
	{
		for (int i=0; i<3; i++) {
			if(bloodTouchs[i] != null){
				bloodTouchs[i].touchEnable = true;
				ShowHandClickTip(bloodTouchs[i].transform.position);
				break;
			}
		}
	}

	void OnComplete(){
		_isFinished = true;
		doneParticle.Play ();
		AudioManager.Instance.PlaySoundEffect("UI/shiny",1f,0f);
		StartCoroutine (OnFinished ());
	}
	IEnumerator OnFinished(){
		yield return new WaitForSeconds (1f);
		Close ();
	}
	
	protected override void OnUnlockContents ()
	{
		
	}
	
	protected override IEnumerator Start ()
	{
		checkViewLoaded = Level1.LevelPageManager.Instance.gameViewController;
		return base.Start ();
	}
	
	protected override void OnStart ()
	{
		base.OnStart ();
	}
	
	protected override void OnShow ()
	{
		base.OnShow ();
		ShowToolTip (tool);
	}
	
	public override void Close ()
	{
		if (tool != null)
			tool.SetDragEnable (false);
		// couldClose makes later calls return early, so base.Close and the report in OnClose run
		// at most once.
		if (!couldClose)
			return;
		couldClose = false;
		base.Close ();
		
	}
	
	protected override void OnClose ()
	{
		base.OnClose ();
		// Reports false if the popup closed before the third spot was tapped.
		Level1.LevelPageManager.Instance.gameViewController.ArmFinish (_isFinished);
	}
}

/*
 * Runs a two-stage cake popup. A brush tool scribbles until its check completes, which clears the
 * paint, removes the brush and unlocks a second drag tool. Dropping that tool spins it, swaps the
 * target slot's display and completes the popup. Completion plays the done effects and closes the
 * popup after one second, and OnClose stops the popup's sounds and reports the finished flag to
 * the Level5 view controller's CakeFinish.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
public class FoodPopup : BasePopUp
{
    public CollisionTriggerTool flowerTool;
    public ScribbleCleanTool brushTool;
    public RenderTexturePainter painter;
    int finishNum = 0;
    bool _isFinished = false;

    private void Awake()
    {
        // BrushFinish is attached here, so the second tool is enabled only after the brush check
        // completes.
        brushTool.OnCheckComplete.AddListener(this.BrushFinish);
        
    }
    void BrushFinish()
    {
        painter.ClearCanvas();
        brushTool.drager.BackPosition();
        // After this, brushTool compares equal to null, so OnClose skips disabling its drag.
        Destroy(brushTool.gameObject);
        // The second tool cannot be touched until the brush stage is over.
        flowerTool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
        ShowToolTip(flowerTool);
        ShowParticle(painter.transform.position);
    }
    public void OnToolHover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            // 720 degrees relative to the current rotation is two full turns in 0.8 s, and every
            // drop effect waits for the spin to end.
            tool.transform.DORotate(Vector3.forward * 720, 0.8f).SetRelative().OnComplete(() =>
               {
                   AudioManager.Instance.PlaySoundEffect("drop");
                   Destroy(tool.gameObject);
                   // The slot above the target switches to display 0, and this single drop
                   // completes the popup.
                   currentTarget.GetComponentInParent<Bone2D.Slot>().displayIndex = 0;
                   ShowParticle(currentTarget.position);
                   OnComplete();
               });
        });
    }
    public void HideHand()
    {
        StartCoroutine(DelayCallFunc(0.1f,()=> { HideHandTip(); }));
    }
    void OnComplete()
    {
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }
    IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1f);
        Close();
    }
    protected override void OnUnlockContents()
    {
      
    }
    protected override IEnumerator Start()
    {
        return base.Start();
    }
    protected override void OnStart()
    {
        base.OnStart();
    }
    protected override void OnShow()
    {
        base.OnShow();
        Shake(container.Find("Content/Appay (1)"), () => { }, 10);
        // The hand tip starts only when this shake ends. It then moves by (150, 300) relative to
        // its position in 8 loops of 1 s each and hides afterwards.
        Shake(container.Find("Content/cake/slots/cake_cream/cake_cream"), () => {
            handUITip.gameObject.SetActive(true);
            handUITip.transform.DOLocalMove(new Vector3(150,300), 1).SetRelative().SetLoops(8).OnComplete(() => { handUITip.gameObject.SetActive(false); });
        },0.001f,1);
    }
    protected override void OnClose()
    {
        AudioManager.Instance.StopMusicByPath("paint");
        // The brush may already have been destroyed by BrushFinish, and this check skips it in
        // that case.
        if (brushTool != null)
        {
            brushTool.SetDragEnable(false);
        }
        AudioManager.Instance.StopMusicByPath("match_fire");
        AudioManager.Instance.StopSoundEffect("grill");
        base.OnClose();
        
        // Reports the flag after base.OnClose, so closing before the drop reports false.
        Level5.LevelPageManager.Instance.gameViewController.CakeFinish(_isFinished);
    }
}

/*
 * Runs a drag-and-drop popup for the flower step. Each tool dropped on a target fades that target
 * in, shakes the basket and adds to a shared count, and the fifth drop plays the done effects and
 * closes the popup one second later. On close, the finished flag goes to the Level5 view
 * controller's FlowerFinish, so closing before five drops reports false.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
public class FlowerPopup : BasePopUp
{
    public CollisionTriggerTool flowerTool1;
    public Transform Basket;
    bool _isFinished = false;
    int finishNum = 0;
    private void Awake()
    {
        
    }
    public void OnFlowerHover(CollisionTriggerTool tool)
    {
        // The collider is read now, before the move callback destroys the tool.
        var currentTarget = tool.currentCollider.transform;
        currentTarget.Find("Arrow").gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            Destroy(tool.gameObject);
            // The nearest Image above the target fades to full alpha over 0.2 s, and the basket
            // shake starts only after that fade.
            currentTarget.GetComponentInParent<UnityEngine.UI.Image>().DOFade(1, 0.2f).OnComplete(() =>
            {
                Shake(Basket,() => { currentShakeTarget = null; });
            });
            ShowParticle(currentTarget.position);
            // finishNum counts drops from every tool, so the fifth drop completes the popup.
            finishNum++;
            if (finishNum >= 5)
            {
                OnComplete();
            }
        });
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
        // Assigned before base.Start is called, so the base coroutine has this view to check.
        checkViewLoaded = Level5.LevelPageManager.Instance.gameViewController;
        
        return base.Start();
    }
    protected override void OnStart()
    {
        base.OnStart();
    }
    protected override void OnShow()
    {
        base.OnShow();
        ShowToolTip(flowerTool1);
    }
    protected override void OnClose()
    {
        base.OnClose();
       
        // Runs after base.OnClose with whatever the flag holds at that moment.
        Level5.LevelPageManager.Instance.gameViewController.FlowerFinish(_isFinished);
    }
}

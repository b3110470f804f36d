/*
 * Runs a towel popup of the first level: wiping towelTool over its slot erases it. On completion
 * the tool stops dragging, and the popup is marked finished, plays a particle and sound and closes
 * after 1 s. OnClose reports the flag to Level1's GameViewController.TowelFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TowelController : BasePopUp
{
    public CollisionTriggerTool towelTool;
    bool _isFinished = false;

    bool couldClose = true;

    void Awake()
    {
        ClearToolProgress(towelTool);
    }

    //毛巾被点到
    public void OnTowelHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;

        // The hand tip hides as soon as the towel reaches its target.
        handUITip.gameObject.SetActive(false);

        CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
        {
            // Drag is disabled at completion so the towel stops wiping during the 1 s before
            // Close.
            tool.SetDragEnable(false);
            OnComplete();
        },0.011f);

    }

    private void OnComplete()
    {
        _isFinished = true;
        //播放特效
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1, 0);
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
        checkViewLoaded = Level1.LevelPageManager.Instance.gameViewController;

        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        ShowToolTip(towelTool);
    }


    public override void Close()
    {
        AudioManager.Instance.StopMusicByPath("rub");
        // Drag is stopped again here for closes before completion, and the couldClose guard lets
        // base.Close run once.
        if (towelTool != null)
        {
            towelTool.SetDragEnable(false);
        }
        if (!couldClose)
            return;

        couldClose = false;

        base.Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        Level1.LevelPageManager.Instance.gameViewController.TowelFinish(_isFinished);
    }
}

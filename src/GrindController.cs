/*
 * Runs the grinding popup of the second level: dragging MagicTool over its target erases an image,
 * and when the erase handler reports completion the popup marks itself finished, plays a particle
 * and sound, and closes a second later. On close it reports the result to Level2's
 * GameViewController.GrindFinish, which marks GrindTool done only for a finished run.
 */
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;

public class GrindController : BasePopUp
{
    public CollisionTriggerTool MagicTool;
    public Armature PlantArm;

    bool _isFinished = false;

    bool couldClose = true;

    void Awake()
    {
        ClearToolProgress(MagicTool);
        // Animator speed 0 holds the plant armature on its current frame.
        PlantArm.animator.speed = 0;
    }

    //磨蜡被点到
    public void OnGrindHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;

        handUITip.gameObject.SetActive(false);

        CommonToolLogicManager.Instance.HandleEraseImage(tool, () =>
        {
            OnComplete();
        },0.005f);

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
        checkViewLoaded = Level2.LevelPageManager.Instance.gameViewController;

        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        ShowToolTip(MagicTool);
    }


    public override void Close()
    {
        AudioManager.Instance.StopMusicByPath("herbs2");
        // couldClose lets base.Close run once, even if both OnFinished and a user close call this.
        if (!couldClose)
            return;

        couldClose = false;

        base.Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        Level2.LevelPageManager.Instance.gameViewController.GrindFinish(_isFinished);
    }
}

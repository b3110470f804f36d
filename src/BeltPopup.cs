/*
 * Runs a four-tap belt mini-game: each tap on beltTouch passes the next of the four beltSlots to
 * the shared slot-alpha helper, shows a particle and pauses input briefly. The fourth tap plays
 * the completion effects and closes the popup a second later. On close, the voice line is stopped
 * and gameViewController.BeltFinish receives whether all four taps happened.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BeltPopup : BasePopUp
{

    public SpriteTouch beltTouch;
    /// <summary>
    /// Indexed by finishNum before it is incremented, so taps one to four use slots 0 to 3.
    /// </summary>
    public Bone2D.Slot[] beltSlots = new Bone2D.Slot[4];

    bool _isFinished = false;
    /// <summary>
    /// Counts taps taken; reaching 4 ends the game.
    /// </summary>
    int finishNum = 0;
    void Awake()
    {
        beltTouch.onDown.AddListener(OnBeltTouch);
    }

    void OnBeltTouch()
    {
        handClickTip.gameObject.SetActive(false);
        // Touch stays off during the 0.5 s pause, so a fast second tap cannot advance finishNum
        // twice; after the fourth tap it is never switched back on.
        beltTouch.touchEnable = false;

        CommonToolLogicManager.Instance.HandleSlotAlphaChange(beltSlots[finishNum], Color.white,0.3f);

        ShowParticle(beltTouch.transform.position);
         
        finishNum++;
        if (finishNum >= 4)
        {
            OnComplete();
        }
        else
        {
            StartCoroutine(DelayCallFunc(0.5f, () =>
            {
                handClickTip.gameObject.SetActive(true);
                beltTouch.touchEnable = true;
            }));
        }
    }

    void OnComplete()
    {
        _isFinished = true;

        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny",1.0f);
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
        checkViewLoaded = Level4.LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();

        handClickTip.gameObject.SetActive(true);
        beltTouch.touchEnable = true;

        AudioManager.Instance.PlaySoundEffect("Vo/75");
    }

    protected override void OnClose()
    {
        AudioManager.Instance.StopSoundEffect("Vo/75");
        base.OnClose();
        // Runs after base.OnClose, so a popup closed before the fourth tap reports false.
        Level4.LevelPageManager.Instance.gameViewController.BeltFinish(_isFinished);
    }
}

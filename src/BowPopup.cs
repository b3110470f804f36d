/*
 * Runs a four-tap bow mini-game: each tap advances bowSlot's displayIndex one step, shows a
 * particle and pauses input for half a second. The fourth tap plays the completion effects and
 * closes the popup after one second. Closing stops the voice line and passes the finished flag to
 * gameViewController.BowFinish.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BowPopup : BasePopUp
{

    public SpriteTouch bowTouch;
    public Bone2D.Slot bowSlot;

    bool _isFinished = false;
    int finishNum = 0;
    void Awake()
    {
        bowTouch.onDown.AddListener(OnBowTouch);
    }

    void OnBowTouch()
    {
        // Incremented before it is used, so taps one to four set displayIndex to 1, 2, 3 and 4;
        // display 0 stays the untouched start.
        finishNum++;

        handClickTip.gameObject.SetActive(false);
        // Input stays off until the delayed callback re-enables it, and after the fourth tap it
        // stays off.
        bowTouch.touchEnable = false;

        bowSlot.displayIndex = finishNum;

        ShowParticle(bowTouch.transform.position);

        if (finishNum >= 4)
        {
            OnComplete();
        }
        else
        {
            StartCoroutine(DelayCallFunc(0.5f, () =>
            {
                handClickTip.gameObject.SetActive(true);
                bowTouch.touchEnable = true;
            }));
        }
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
        bowTouch.touchEnable = true;

        AudioManager.Instance.PlaySoundEffect("Vo/75");
    }

    protected override void OnClose()
    {
        AudioManager.Instance.StopSoundEffect("Vo/75");
        base.OnClose();
        // _isFinished is true only when OnComplete ran, so an early close reports false.
        Level4.LevelPageManager.Instance.gameViewController.BowFinish(_isFinished);


    }

}

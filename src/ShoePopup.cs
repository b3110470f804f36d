/*
 * Runs a one-tap shoe popup. When it starts, the bow slot shows the opposite of the Level4 view's
 * ShoeIndex, and touching the shoe switches the bow to ShoeIndex, plays the done effects and
 * closes the popup after one second. On close, the finished flag goes to the Level4 view's
 * ShoeFinish.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
public class ShoePopup : BasePopUp
{
    public SpriteTouch shoeTouch;
    public Bone2D.Slot bowSlot;
    bool _isFinished = false;
    int finishNum = 0;
    private void Awake()
    {
        shoeTouch.onDown.AddListener(OnShoeTouch);
    }
    void OnShoeTouch()
    {
        handClickTip.gameObject.SetActive(false);
        // Touch is turned off at once, so a second tap cannot complete the popup again.
        shoeTouch.touchEnable = false;
        bowSlot.displayIndex = Level4.LevelPageManager.Instance.gameViewController.ShoeIndex;
        ShowParticle(shoeTouch.transform.position);
        OnComplete();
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
        // ShoeIndex 0 shows display 1 and any other index shows display 0, so the tap always
        // changes the bow.
        bowSlot.displayIndex = Level4.LevelPageManager.Instance.gameViewController.ShoeIndex==0?1:0;
    }
    protected override void OnShow()
    {
        base.OnShow();
        handClickTip.gameObject.SetActive(true);
        shoeTouch.touchEnable = true;
    }
    protected override void OnClose()
    {
        base.OnClose();
       
        // Closing without a tap reports false.
        Level4.LevelPageManager.Instance.gameViewController.ShoeFinish(_isFinished);
    }
}

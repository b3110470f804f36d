/*
 * Runs a popup mini-game in which three ingredients go into a machine, after which the player
 * drags to drive the plant and bottle animations to their end. Each ingredient handler calls
 * ShowTouch, and the third call turns needRub on. Update polls RubEvent, which runs both frozen
 * animators only while the TouchEvent reports movement and starts or stops the looping handle
 * sound to match. When the plant animation ends, its callback turns rubbing off and completes the
 * popup, which closes after one second and reports to the level's game view controller.
 */
using Bone2D;
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class MixController : BasePopUp
{
    public CollisionTriggerTool MushroomTool;
    public CollisionTriggerTool MadicineTool;
    public CollisionTriggerTool MagicTool;
    public SpriteTouch MashineTouch;
    public Armature PlantArm;
    public Armature BottleArm;
    public GameObject remind;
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
        ShowToolTip(MushroomTool);
    }

    TouchEvent touchEvent;
    private void Awake()
    {
        touchEvent = GetComponentInChildren<TouchEvent>();
        // Both animations are started and frozen so that only dragging advances them; the plant's
        // end callback is what finishes the game.
        BottleArm.PlayAnimation("3waterin");
        PlantArm.PlayAnimation("2animation", delegate
        {
            // Rubbing is turned off first so that, from the next frame, RubEvent stops the handle
            // sound and hides the reminder.
            needRub = false;
            OnMashineTouch();
            remind.SetActive(false);
        });
        PlantArm.animator.speed = 0;
        BottleArm.animator.speed = 0;
    }
    void Update()
    {
        // Polled every frame; needRub decides whether dragging drives the animations.
        RubEvent();

    }
    private void RubEvent()
    {
        // Outside the rubbing phase the reminder is hidden and the handle sound stopped on every
        // frame.
        if (!needRub)
        {
            remind.SetActive(false);
            AudioManager.Instance.StopMusicByPath("handle");
            return;
        }
        if (needRub && touchEvent.isMoving)
        {
            // needPlaySound makes the loop start once per drag instead of every frame; it is set
            // back to true when the drag stops.
            if (needPlaySound) AudioManager.Instance.PlayMusic("handle", _destroyOtherMusics: false);
            needPlaySound = false;

            remind.SetActive(false);
            PlantArm.animator.speed = 1;
            BottleArm.animator.speed = 1;
            HideHandClickTip();
        }
        else
        {
            // Rubbing is on but the finger is still, so both animations pause and the reminder
            // shows.
            currentShakeTarget = null;
            remind.SetActive(true);

            PlantArm.animator.speed = 0;
            BottleArm.animator.speed = 0;
            needPlaySound = true;
            AudioManager.Instance.StopMusicByPath("handle");
        }
    }


    public void OnMagicHover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
        {
            ParticleSystem water = tool.GetComponentInChildren<ParticleSystem>();
            // Tilts the tool 40 degrees over 1 s and pours, then after 1.5 s rotates it back over
            // 1 s and counts the ingredient.
            tool.transform.DOLocalRotate(new Vector3(0, 0, 40), 1).OnComplete(
                delegate
                {
                    water.Play();
                    AudioManager.Instance.PlaySoundEffect("LV2/water_pour", 1f);
                    tool.transform.DOLocalRotate(new Vector3(0, 0, 0), 1).OnComplete(
                        delegate
                        {
                            tool.drager.BackPosition();
                            water.Stop();
                            ShowTouch();
                            ShowParticle(currentTarget.position);
                        }).SetDelay(1.5f);
                });
        }, 0.2f, new Vector3(0.2f, 0.5f, 0));
    }

    public void OnMushroomHover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
        {
            AudioManager.Instance.PlaySoundEffect("drop", 1f);
            Destroy(tool.gameObject);
            // The mushroom is destroyed and the Slot above the target fades toward white over 0.3
            // s.
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(currentTarget.GetComponentInParent<Slot>(), Color.white, 0.3f);
            ShowParticle(currentTarget.position);
            ShowTouch();
        });
    }
    int finishNum = 0;
    /// <summary>
    /// Counts delivered ingredients; on the third call finishNum reaches 3 and rubbing starts, and
    /// later calls keep needRub true.
    /// </summary>
    void ShowTouch(){
        finishNum++;
        if (finishNum >= 3) {
            needRub = true;
            remind.SetActive(true);
        }
    }
    /// <summary>
    /// Called from the plant animation's end callback in Awake, not from a tap.
    /// </summary>
    private void OnMashineTouch()
    {
        HideHandClickTip();
        MashineTouch.touchEnable = false;
        OnComplete();
    }
    protected override void OnUnlockContents()
    {
    }
    public override void Close()
    {
        // Stopped before the guard so the loop ends even on a repeated Close.
        AudioManager.Instance.StopMusicByPath("handle");
        if (!couldClose) return;
        couldClose = false;
        base.Close();
    }
    protected override void OnClose()
    {
        base.OnClose();
        Level2.LevelPageManager.Instance.gameViewController.MixFinish(_isFinished);
    }
    bool _isFinished = false;
    bool couldClose = true;
    void OnComplete()
    {
        // Set before the delayed Close so OnClose reports true.
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
        StartCoroutine(OnFinished());
    }
    IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1);
        Close();
    }
    bool needRub = false;
    bool needPlaySound = true;
}

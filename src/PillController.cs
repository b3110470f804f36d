/*
 * Runs a popup mini-game in three stages: rubbing a dough ball, cutting it with a knife, and
 * tapping four small balls three times each. Update polls RubEvent, which advances a progress
 * value and the frozen ball animation while the TouchEvent reports movement. The rubbing stage
 * ends when progress passes 1 or the ball's rub animations finish, and the knife then pops in. The
 * knife hover plays the cut and enables the first small ball, and OnSmallBallTouch moves ballIndex
 * and curTouchTimes through the balls, swapping each ball's images per tap. The fourth finished
 * ball completes the game, which closes after one second and reports to the level's game view
 * controller.
 */
using Bone2D;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PillController : BasePopUp
{
    public CollisionTriggerTool KnifeTool;
    public SpriteTouch BallTouch;
    public Armature BallArm;
    /// <summary>
    /// Small balls tapped in order; ballIndex picks the active one, and posGroup holds one target
    /// position per index.
    /// </summary>
    public SpriteTouch[] ballTouchs = new SpriteTouch[4];
    public GameObject hand;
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
        //搓药丸
        hand.SetActive(true);
    }

    TouchEvent touchEvent;
    bool needShowKnife;

    /// <summary>
    /// curTouchTimes counts taps on the current ball and resets after 3; ballIndex is the current
    /// ball and reaches 4 when all are done.
    /// </summary>
    int curTouchTimes;
    int ballIndex;
    private void Awake()
    {
        Messenger.DispatchEvent<string>("event_clear_progress_indicator_progress", "Pill");
        touchEvent = GetComponentInChildren<TouchEvent>();
        // The end of the two rub animations is the other way to finish rubbing: it sets progress
        // to full, hides the indicator, ends rubbing and pops the knife in. The animator is frozen
        // right after so only dragging plays it.
        BallArm.PlayAnimation("2rub", delegate
        {
            BallArm.PlayAnimation("3rub", delegate
            {
                Messenger.DispatchEvent<string, int>("event_set_progress_indicator_progress", "Pill", 1);
                Messenger.DispatchEvent("event_hide_progress_indicator");
                needRub = false;
                KnifeTool.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
                {
                    ShowToolTip(KnifeTool);
                });
            });
        });
        BallArm.animator.speed = 0;
    }
    void Update()
    {
        RubEvent();

    }
    private void RubEvent()
    {
        if (!needRub)
        {
            AudioManager.Instance.StopMusicByPath("bread");
            hand.SetActive(false);
            return;
        }
        if (needRub && touchEvent.isMoving)
        {
            if (needPlaySound) AudioManager.Instance.PlayMusic("bread", _destroyOtherMusics: false);
            needPlaySound = false;
            // Each moving frame adds 0.008, so progress passes 1 after about 126 moving frames,
            // roughly two seconds of dragging at 60 fps.
            progress += 0.008f;
            if (progress > 1f)
            {
                // Clamped and rubbing turned off, so this branch runs once; the knife scales to
                // full size with an OutBack ease over 0.5 s before its hint shows.
                progress = 1;
                Messenger.DispatchEvent("event_hide_progress_indicator");
                needRub = false;
                KnifeTool.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
                {
                    ShowToolTip(KnifeTool);
                });
            }
            else
            {
                // Shows and updates the indicator on every moving frame until progress passes 1.
                Messenger.DispatchEvent<string>("event_show_progress_indicator", "Pill");
                Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", "Pill", progress);
            }
            BallArm.animator.speed = 1;
            hand.SetActive(false);
        }
        else
        {
            // Not moving, so the animation pauses, the sound is set to start again on the next
            // drag, and the hand hint shows.
            BallArm.animator.speed = 0;
            needPlaySound = true;
            AudioManager.Instance.StopMusicByPath("bread");
            hand.SetActive(true);
        }
    }

    float progress = 0;
    public void OnMagicHover(CollisionTriggerTool tool)
    {
        var target = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
        {
            var arm = tool.GetComponentInChildren<Armature>();
            // Schedules three cut sounds at delays of 0.5, 1.5 and 2.5 s alongside the knife
            // animation.
            AudioManager.Instance.PlaySoundEffect("cut", 1f, 0.5f);
            AudioManager.Instance.PlaySoundEffect("cut", 1f, 1.5f);
            AudioManager.Instance.PlaySoundEffect("cut", 1f, 2.5f);
            arm.PlayAnimation("2cut",delegate
            {
                arm.PlayAnimation("3out", delegate
                {
                    arm.PlayAnimation("1standby");
                    // Slides the knife 700 units right of its current position over 0.6 s, then
                    // destroys it.
                    tool.transform.DOLocalMoveX(700, 0.6f).SetRelative().SetEase(Ease.OutBack).OnComplete(delegate 
                    {
                        Destroy(tool.gameObject);
                    });
                });
            });
            // Starts together with the knife animation; its end, not the knife's, turns on the
            // first small ball.
            BallArm.PlayAnimation("4cut",delegate
            {
                ballTouchs[0].touchEnable = true;
                ShowHandClickTip(ballTouchs[0].transform.position);
                curTouchTimes = 0;
            });
        });
    }

    public void OnSmallBallTouch(SpriteTouch touch)
    {
        AudioManager.Instance.PlaySoundEffect("drop", 1f);
        // Turned off so taps during the jump are ignored; it is turned on again 0.5 s later unless
        // every ball is done.
        ballTouchs[ballIndex].touchEnable = false;
        HideHandClickTip();
        curTouchTimes++;
        // Copied for the tween callbacks, because curTouchTimes and ballIndex change below before
        // the jumps end.
        int touchTimes = curTouchTimes;
        int index = ballIndex;
        foreach (Transform t in touch.transform.parent)
        {
            // Each image of the ball hops with power 0.5 over 0.5 s and ends 0.5 further along z.
            // On the third tap each image then moves to posGroup's child at this ball's index.
            t.DOJump(new Vector3(0, 0, 0.5f), 0.5f, 1,0.5f).SetRelative().SetEase(Ease.OutElastic).OnComplete(delegate {

                if (touchTimes >= 3){
                    t.DOMove(posGroup.GetChild(index).position, 1f).SetEase(Ease.InElastic);
                }

            });
        }
        // Tap 3 shows image 3, adds a particle and moves on; tap 1 sets the slot's display index
        // to -1 and fades image 1 in; tap 2 shows only image 2. For example, ball 0 tapped three
        // times leaves ballIndex 1 and curTouchTimes 0.
        if (curTouchTimes >= 3){
            BallChange(touch.transform.parent);
            ShowParticle(ballTouchs[ballIndex].transform.position);
            ballIndex++;
            curTouchTimes = 0;
        }else if (curTouchTimes == 1){
            touch.GetComponentInParent<Slot>().displayIndex = -1;
            touch.transform.parent.GetChild(1).GetComponent<Image>().DOFade(1, 0.3f);
        }else{
            BallChange(touch.transform.parent);

        }

        // At ballIndex 4 every ball is done and no touch is turned on; otherwise the same ball, or
        // the next one after a third tap, is enabled again.
        if (ballIndex >= 4 ){
            OnComplete();
        }else{
            StartCoroutine(DelayCallFunc(0.5f, delegate
            {
                ballTouchs[ballIndex].touchEnable = true;
                ShowHandClickTip(ballTouchs[ballIndex].transform.position);
            }));
        }

    }

    /// <summary>
    /// Fades in the child whose index equals curTouchTimes and fades all other children out over
    /// 0.3 s. With curTouchTimes 2 only child 2 stays visible, so a ball needs at least four
    /// children for the third tap to show an image.
    /// </summary>
    void BallChange(Transform ballParent){
        for (int i = 0; i < ballParent.childCount;i++){
            var alpha = 0f;
            if(i == curTouchTimes){
                alpha = 1;
            }
            ballParent.GetChild(i).GetComponent<Image>().DOFade(alpha, 0.3f);
        }
    }
    public Transform posGroup;

    protected override void OnUnlockContents()
    {
    }
    public override void Close()
    {
        // Stopped before the guard so the loop ends even on a repeated Close.
        AudioManager.Instance.StopMusicByPath("bread");
        if (!couldClose) return;
        couldClose = false;
        base.Close();
    }
    protected override void OnClose()
    {
        base.OnClose();
        Level2.LevelPageManager.Instance.gameViewController.PillFinish(_isFinished);
    }
    bool _isFinished = false;
    bool couldClose = true;
    void OnComplete(){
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

    /// <summary>
    /// Starts true, so the rubbing stage is live as soon as Update runs.
    /// </summary>
    bool needRub = true;
    bool needPlaySound = true;
}

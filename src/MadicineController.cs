/*
 * Runs a popup mini-game in which three medicine bottles are dragged onto a target, opened, tapped
 * once to pour and tapped again to close. A larger bottle is then opened, filled by a pestle tool
 * and closed to finish. Drag hovers call OnMadicineHover and OnPestleHover, and taps call
 * OnToolTouch and OnBottleTouch. Each step turns the next touch back on only when its animation or
 * tween ends, and touchNum, finishNum and bottleNum carry progress between these callbacks.
 * Completion plays effects, waits one second and closes, and closing reports the finished flag to
 * the level's game view controller.
 */
using Bone2D;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MadicineController : BasePopUp
{
    /// <summary>
    /// One group per medicine, indexed by finishNum; every child holds a Bone2D Slot whose display
    /// index is set from the name of the bottle just closed.
    /// </summary>
    public Transform[] madicines = new Transform[3];
    public Transform ToolContainer;
    public GameObject Mask;
    public UIToolCompleteCheck PestleTool;
    public Transform Basket;
    public Armature BowlArm;
    public Armature bottleArm;
    public SpriteTouch bottleTouch;
    /// <summary>
    /// Touch area inside the current bottle, found once its open animation ends; OnToolTouch
    /// switches it off on each tap and back on when the step is done.
    /// </summary>
    SpriteTouch toolTouch;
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
        // Points the hand hint from its own position toward the basket, and hides the level-wide
        // click hint so only this popup's hints are visible.
        ShowHandTip(handUITip.position, Basket.position , 1.2f);
        Level2.LevelPageManager.Instance.uiController.HideHandClickTip();
    }


    /// <summary>
    /// arm and tool belong to the bottle being handled; touchNum counts taps on it (1 pours, 2
    /// closes) and finishNum counts closed bottles, which ends the stage at three.
    /// </summary>
    Armature arm;
    CollisionTriggerTool tool;
    int touchNum = 0;
    int finishNum = 0;

    private void Awake()
    {
        // Resets the progress indicator registered under this key before the popup is used.
        Messenger.DispatchEvent<string>("event_clear_progress_indicator_progress", "PestleToolPestleTarget");
        // Freezes the bowl animation; each pour lets it run for 0.9 s, so it advances in steps,
        // one per medicine.
        BowlArm.animator.speed = 0;
    }

    public void OnMadicineHover(CollisionTriggerTool t)
    {
        // Mask stays on for the whole handling of this bottle and is turned off after the second
        // tap closes it.
        Mask.SetActive(true);
        var target = t.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        // Resets the tap count so every new bottle starts at the pour step.
        touchNum = 0;
        tool = t;
        // Once the tool reaches its target, the bottle's own armature plays its open animation,
        // and only when that ends does its touch area become active.
        CommonToolLogicManager.Instance.HandleMoveToTarget(t, delegate
        {
            arm = t.GetComponentInChildren<Armature>();
            AudioManager.Instance.PlaySoundEffect("openBottle", 1f, 0.2f);
            arm.PlayAnimation("2open", delegate
            {
                //打开瓶子让用户点击
                toolTouch = t.GetComponentInChildren<SpriteTouch>();
                toolTouch.touchEnable = true;
                ShowHandClickTip(toolTouch.transform.position);
            });
        });
    }

    public void OnToolTouch()
    {
        AudioManager.Instance.PlaySoundEffect("drop", 1f, 0);
        // Turned off at once so no further tap is accepted until the current animation re-enables
        // it.
        toolTouch.touchEnable = false;
        HideHandClickTip();
        Shake(tool.transform, delegate { currentShakeTarget = null; }, 0.15f, 1f);
        touchNum++;
        if (touchNum==1){
            arm.PlayAnimation("3waterpour", delegate
            {
                //倒药
                AudioManager.Instance.PlaySoundEffect("LV2/water_pour", 1f);
                var water = arm.GetComponentInChildren<ParticleSystem>();
                water.Play(); 
                // The bowl runs for 0.9 s of the 1.5 s pour and then freezes; at 1.5 s the water
                // stops and the bottle becomes tappable for the close step.
                BowlArm.animator.speed = 1;
                StartCoroutine(DelayCallFunc(0.9f, delegate { BowlArm.animator.speed = 0; }));
                StartCoroutine(DelayCallFunc(1.5f, delegate {
                    water.Stop();

                    toolTouch.touchEnable = true;
                    ShowHandClickTip(toolTouch.transform.position);
                }));
                // Starts right after the two coroutines are scheduled, so it plays during the
                // pour, not after it.
                arm.PlayAnimation("4waterpourout");
            });
        }else if (touchNum==2){
            AudioManager.Instance.PlaySoundEffect("UI/button_close", 1f, 1.72f);
            arm.PlayAnimation("5comback", delegate
            {
                // The bottle's GameObject name must parse as an integer: a bottle named 2 sets
                // display index 2 on every slot of the current group, and a non-numeric name makes
                // int.Parse throw.
                var displayIndex = int.Parse(tool.name);
                foreach (Transform m in madicines[finishNum])
                {
                    var slot = m.GetComponent<Bone2D.Slot>();
                    slot.displayIndex = displayIndex;
                }
                // Unity carries out Destroy at the end of the frame, so tool can still be used by
                // RemoveCurrentCollider below.
                Destroy(tool.gameObject);
                Mask.SetActive(false);
                tool.RemoveCurrentCollider(delegate { },true);
                finishNum++;
                // After the third bottle, the large bottle becomes the next tap target and the
                // basket gets a particle highlight.
                if (finishNum>=3){
                    bottleTouch.touchEnable = true;
                    ShowHandClickTip(bottleTouch.transform.position);
                    Mask.SetActive(true);
                    ShowParticle(Basket.position);
                }
            });
        }
    }

    public void OnBottleTouch()
    {
        Shake(bottleArm.transform, delegate { currentShakeTarget = null; }, 20f, 1f);
        AudioManager.Instance.PlaySoundEffect("drop", 1f, 0);
        bottleTouch.touchEnable = false;
        HideHandClickTip();
        bottleNum++;
        // The first tap, after three medicines, opens the bottle and hands over to the pestle; the
        // second, after the pestle pour, closes it and completes the popup.
        if (bottleNum==1){
            AudioManager.Instance.PlaySoundEffect("openBottle", 1f, 0.2f);
            bottleArm.PlayAnimation("2open", delegate
            {
                PestleTool.SetTouchEnable(true);
                ShowToolTip(PestleTool.GetComponent<CollisionTriggerTool>());
            });
        }else{
            AudioManager.Instance.PlaySoundEffect("UI/button_close", 1f, 1.32f);
            bottleArm.PlayAnimation("4comeback", delegate
            {
                OnComplete();
            });
        }
    }

    public void OnPestleHover(CollisionTriggerTool tool)
    {
        var target = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
        {
            var arm = tool.GetComponentInChildren<Armature>();
            ParticleSystem water = arm.GetComponentInChildren<ParticleSystem>();
            // Tilts the pestle to -40 degrees over 1 s and pours while the bottle plays its fill
            // animation. After a 1 s delay it rotates back over 1 s, and the tool is returned
            // before the bottle can be tapped again.
            tool.transform.DOLocalRotate(new Vector3(0, 0, -40), 1f).OnComplete(
                delegate
                {
                    water.Play();
                    bottleArm.PlayAnimation("3waterin");
                    AudioManager.Instance.PlaySoundEffect("LV2/water_pour", 1f);
                    tool.transform.DOLocalRotate(new Vector3(0, 0, 0), 1f).OnComplete(
                        delegate
                        {
                            water.Stop();
                            tool.drager.BackPosition();

                            bottleTouch.touchEnable = true;
                            ShowHandClickTip(bottleTouch.transform.position);
                        }).SetDelay(1);
                });
        });
    }
    protected override void OnUnlockContents()
    {
    }
    public override void Close()
    {
        // Only the first call reaches base.Close; later calls return at once.
        if (!couldClose) return;
        couldClose = false;
        base.Close();
    }
    protected override void OnClose()
    {
        base.OnClose();
        // Reports whether the game was completed; closing before OnComplete passes false.
        Level2.LevelPageManager.Instance.gameViewController.MadicineFinish(_isFinished);
    }
    bool _isFinished = false;
    int bottleNum = 0;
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

}

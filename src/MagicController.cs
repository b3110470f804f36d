/*
 * Runs a popup mini-game in which a magic tool is poured onto a plant and a knife then cuts it in
 * four taps. OnMagicHover pours and unlocks the knife, and OnKnifeHover places the knife and turns
 * on its touch area. OnKnifeTouch counts taps and lets the frozen plant-cutting animation run a
 * little on each one. The fourth tap completes the game, which waits one second, closes and
 * reports the result to the level's game view controller.
 */
using Bone2D;
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class MagicController : BasePopUp
{
    public CollisionTriggerTool MagicTool;
    public CollisionTriggerTool KnifeTool;
    public Armature CutPlantArm;
    public ParticleSystem flash;
    public SpriteTouch KnifeTouch;
    protected override IEnumerator Start()
    {
        // Assigned before base.Start so the base popup has the level's game view to check.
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


    Armature arm;

    private void Awake()
    {
        // Starts the plant-cutting animation and freezes it at once; each knife tap lets it run
        // briefly.
        CutPlantArm.PlayAnimation("2animation");
        CutPlantArm.animator.speed = 0;
        // Taps on the knife area arrive here through onDown.
        KnifeTouch.onDown.AddListener(OnKnifeTouch);
    }

    public void OnMagicHover(CollisionTriggerTool tool)
    {
        var target = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        // The drop target must have a child named Arrow; Find returns null otherwise and this line
        // throws.
        target.Find("Arrow").gameObject.SetActive(false);
        // Moves the tool, passing 0.2 and the offset (0.5, 1, 0), then tilts it 40 degrees over 1
        // s, pours with the flash, and after 1.5 s rotates it back over 1 s.
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate{
            ParticleSystem water = tool.GetComponentInChildren<ParticleSystem>();
            tool.transform.DOLocalRotate(new Vector3(0, 0, 40), 1).OnComplete(
                delegate
                {
                    AudioManager.Instance.PlaySoundEffect("UI/shiny_2", 1f);
                    water.Play();
                    flash.Play();
                    AudioManager.Instance.PlaySoundEffect("LV2/water_pour", 1f);
                    tool.transform.DOLocalRotate(new Vector3(0, 0, 0), 1).OnComplete(
                        delegate {
                            tool.drager.BackPosition();
                            water.Stop();

                            // The knife can be dragged only once the pour has finished.
                            KnifeTool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
                            ShowToolTip(KnifeTool);
                        }).SetDelay(1.5f);
                });
        }, 0.2f, new Vector3(0.5f, 1, 0));
    }

    public void OnKnifeHover(CollisionTriggerTool tool)
    {
        var target = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        target.Find("Arrow").gameObject.SetActive(false);
        // Plays the plant animation again while its speed is still 0, so it stays still until a
        // tap.
        CutPlantArm.PlayAnimation("2animation");
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
        {
            arm = tool.GetComponentInChildren<Armature>();
            KnifeTouch.touchEnable = true;
            ShowHandClickTip(KnifeTouch.transform.position);
        }, 0.2f, new Vector3(0, 0.3f, 0));
    }

    int touchNum = 0;
    public void OnKnifeTouch()
    {
        KnifeTouch.touchEnable = false;
        HideHandClickTip();
        touchNum++;
        Debug.LogError(touchNum);
        // Taps 1 to 3 cut and return the knife to standby, with the plant animation running from
        // 0.2 s after the tap until standby ends. Tap 4 cuts and ends the game.
        if (touchNum <= 3)
        {
            //切草药
            StartCoroutine(DelayCallFunc(0.2f, delegate { CutPlantArm.animator.speed = 1; }));
            AudioManager.Instance.PlaySoundEffect("herbs_cut", 1f, 0.5f);
            arm.PlayAnimation("2cut", delegate
            {
                arm.PlayAnimation("1standby", delegate
                {
                    CutPlantArm.animator.speed = 0;
                    KnifeTouch.touchEnable = true;
                    ShowHandClickTip(KnifeTouch.transform.position);
                });
            });
        }else{
            AudioManager.Instance.PlaySoundEffect("herbs_cut", 1f, 0.5f);
            arm.PlayAnimation("2cut", delegate
            {
                arm.PlayAnimation("3out", delegate
                {
                    Destroy(KnifeTool.gameObject);
                });
                // Runs when the cut ends, without waiting for the 3out animation that destroys the
                // knife.
                OnComplete();
            });
        }

    }
    protected override void OnUnlockContents()
    {
    }
    public override void Close()
    {
        // Stopped before the guard so the flash stops on every Close call, repeated ones included.
        flash.Stop();
        if (!couldClose) return;
        couldClose = false;
        base.Close();
    }
    protected override void OnClose()
    {
        base.OnClose();
        Level2.LevelPageManager.Instance.gameViewController.MagicFinish(_isFinished);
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
}

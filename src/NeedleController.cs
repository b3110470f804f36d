/*
 * Runs a needle popup of the first level in stages. Dragging NeedleTool onto its target plays a
 * pain animation, reveals the needle slots and slides in a dish. Each slot tool is then dragged to
 * the dish, with left and right needles counted to fade the L1, L2 and R images, and the eighth
 * placed sends the dish away and enables the brush. Using the brush enables the towel, and its
 * erase completion marks the popup finished, plays effects and closes it, reporting to Level1's
 * GameViewController.NeedleFinish.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class NeedleController : BasePopUp
{
    public CollisionTriggerTool NeedleTool;//针
    public CollisionTriggerTool TowelTool;//毛巾
    public CollisionTriggerTool BrushTool;//刷子
    public Image R;
    public Image L2;
    public Image L1;
    public Bone2D.Armature arm;
    public Transform dish;
    private int finishNum;
    private bool _isFinished;
    private int LNum;
    private int RNum;
    /// <summary>
    /// Sized 8 here but replaced in Awake by the CollisionTriggerTool components found under the
    /// slots node.
    /// </summary>
    CollisionTriggerTool[] needleTools = new CollisionTriggerTool[8];
    bool couldClose = true;

    void Awake()
    {
        needleTools = transform.Find("Container/Content/needle/slots").GetComponentsInChildren<CollisionTriggerTool>();
        // Only the towel's progress is cleared; OnBrushHover enables it later.
        ClearToolProgress(TowelTool);
       
    }

    public void OnNeedleToolHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;

        // The particle child marks the target in OnShow; hiding it shows the target has been
        // reached.
        var particle = currentTarget.GetComponentInChildren<ParticleSystem>();
        particle.gameObject.SetActive(false);
   
        // Re-enables dragging whenever the drag tween ends; OnBrushHover adds the same handler.
        tool.drager.OnTweenOverAction += (obj) =>
        {
            
            tool.SetDragEnable(true);
        };

        // A parent name containing "L" picks the left animation.
        PlayRandomAnim(currentTarget.parent.name.Contains("L"));
       
        //动画播放完毕，针掉落，落下
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            
            ShowParticle(currentTarget.position);
            //剥去针
            currentTarget.parent.GetComponent<Image>().enabled = true;            
            currentTarget.parent.GetChild(0).gameObject.SetActive(true);
            currentTarget.GetComponentInParent<Bone2D.Slot>().displayIndex = 0;
            tool.drager.BackPosition();

            Shake(currentTarget.parent, () => {  }, 0.0009f, 1);

            // Once the collider is removed, the dish slides in to x 140, then the tool tip points
            // at the first slot and every slot image becomes a raycast target so the slot tools
            // receive input.
            tool.RemoveCurrentCollider(() => 
            {
                dish.gameObject.SetActive(true);
                dish.DOLocalMoveX(140, 0.5f).SetEase(Ease.OutBack).OnComplete(()=> {
                    ShowToolTip(needleTools[0].GetComponent<CollisionTriggerTool>());
                    for (int i = 0; i < needleTools.Length; i++)
                    {
                        needleTools[i].GetComponent<Image>().raycastTarget = true;
                    }
                });
            
            }, true);
        });
    }
    public void OnNeedleToolHover2(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;
        Transform arrow = currentTarget.Find("Arrow");
       
        if (arrow)
        {
            arrow.gameObject.SetActive(false);
        }
        //得到被点击的物体
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => 
        {
            // Counts by the tool's own name: a fourth L needle fades L1 and L2 to transparent over
            // 1 s, and a fourth R needle fades R.
            if (tool.name.Contains("L"))
			{
                LNum++;
			}

            if (tool.name.Contains("R"))
            {
                RNum++;
            }
            //全部是L的话剥掉L2 L1
            if (LNum>=4)
			{
                L1.DOFade(0,1);
                L2.DOFade(0, 1);
            }
            //全部是R的话剥掉R
            if (RNum >= 4)
            {
                R.DOFade(0, 1);
            }
            //停止当前粒子效果，并且将点击对象显示，
            ShowParticle(currentTarget.position);          
            currentTarget.parent.GetComponent<Bone2D.Slot>().displayIndex = 0;

            //销毁物体
            Destroy(tool.gameObject);
            //计数增加

            finishNum++;

            //结束
            if (finishNum >= 8)
            {
                // The eighth placed needle sends the dish to x 850 and destroys it after the
                // tween, then points the tip at the brush and enables its click check.
                dish.DOLocalMoveX(850, 0.5f).SetEase(Ease.InBack).OnComplete(()=> { Destroy(dish.gameObject); });
                ShowToolTip(BrushTool);
                BrushTool.GetComponent<UIToolCompleteCheck>()
                    .SetTouchEnable(true);
            }
        }, 0.05f);
     
    }

    //毛巾被点到
    public void OnTowelHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;

        var particle = currentTarget.GetComponentInChildren<ParticleSystem>();
        if (particle != null)
            particle.gameObject.SetActive(false);

        //播放粒子效果加物体淡出
        CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
        {
            OnComplete();
        },0.01f);
    }

    public void OnBrushClick(UIToolCompleteCheck tool)
	{
        // Touch is off while the brush child sways: it tweens to anchored x 23 and back twice, in
        // four 0.3 s loops or 1.2 s. Then touch returns, clickTool is reset and the tip points at
        // the brush again.
        HideHandClickTip();
        tool.SetTouchEnable(false);
        tool.transform.Find("brush")
            .GetComponent<RectTransform>()
            .DOAnchorPosX(23
            , 0.3f)
            .SetLoops(4, LoopType.Yoyo)           
            .OnComplete(() =>
            {
            HideHandClickTip();
            ShowToolTip(BrushTool);
            tool.SetTouchEnable(true);
            tool.clickTool = false;
            });
    }



    //刷子被点到
    public void OnBrushHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;

        var particle = currentTarget.GetComponentInChildren<ParticleSystem>();
        if (particle != null)
            particle.gameObject.SetActive(false);

        tool.drager.OnTweenOverAction += (obj) =>
        {

            tool.SetDragEnable(true);
        };

        // Looked up before the move so the delayed fade below can still use it.
        Bone2D.Slot s = currentTarget.GetComponentInParent<Bone2D.Slot>();

        //播放粒子效果加物体淡出
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            //音效
            AudioManager.Instance.PlaySoundEffect("rub", 1, 0);
            //淡出
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(currentTarget.GetComponentInParent<Bone2D.Slot>(), Color.white, 0.3f, () =>
            {
                //播放粒子效果
                ShowParticle(currentTarget.position);
            });
            //左右动一动
            tool.transform.DOLocalMoveX(-5, 0.3f).SetRelative().SetLoops(2, LoopType.Yoyo).OnComplete(
                () =>
                {
                    // After the tool's 5-unit shake left and back (two 0.3 s yoyo loops), it
                    // returns home, the collider is removed and the towel is enabled; 0.5 s later
                    // the slot fades to clear.
                    tool.drager.BackPosition();
                    tool.RemoveCurrentCollider(() =>
                    {
                        TowelTool.GetComponent<UIToolCompleteCheck>()
                            .SetTouchEnable(true);
                        ShowToolTip(TowelTool);
                    }, true);
                    //停留
                    StartCoroutine(DelayCallFunc(0.5f, () =>
                    {
                        //针淡出
                        CommonToolLogicManager.Instance.HandleSlotAlphaChange(s, Color.clear, 0.5f);
                    }));
                });
        });
    }

    /// <summary>
    /// Random.Range with ints excludes the maximum, so value is 1 or 2 and "pain_1" or "pain_2"
    /// plays when a 0-or-1 roll gives 0, half the time. Animation 0 plays for left targets and 1
    /// for right, and either one is followed by animation 2.
    /// </summary>
    void PlayRandomAnim(bool isL){
        int aniNum = 0;
        int value = 0;
        //随机播放音效和动画
        value = Random.Range(1, 3);
        if (Random.Range(0, 2) == 0)
        {
            AudioManager.Instance.PlaySoundEffect(string.Format("pain_{0}", value), 1, 0);
        }
        if (isL)
        {
            aniNum = 0;
        }
        else
        {
            aniNum = 1;
        }
        arm.PlayAnimationByIndex(aniNum, () => { arm.PlayAnimationByIndex(2); });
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
        ShowToolTip(NeedleTool);
        // Every NeedleTool collider's particle plays as a target marker, and the hover handlers
        // hide it on arrival.
        foreach(var t in NeedleTool.colliders){
            t.GetComponentInChildren<ParticleSystem>().Play();
        }
    }

    public override void Close()
    {     
        AudioManager.Instance.StopMusicByPath("rub");
        // Towel dragging is switched off on every Close call, before the couldClose guard lets
        // base.Close run only once.
        if (TowelTool)
        {
            TowelTool.SetDragEnable(false);
        }
        if (!couldClose)
            return;

        couldClose = false;

        base.Close();
    }

    protected override void OnClose()
    {
		base.OnClose();
        Level1.LevelPageManager.Instance.gameViewController.NeedleFinish(_isFinished);
    }
}

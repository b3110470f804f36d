/*
 * Runs this level's play flow: an opening story, a chain of tool steps, then a closing story. Each
 * step is a run of DOTween tweens whose OnComplete callbacks start the next move, sound or
 * particle effect. Most steps end by re-enabling a touch or drag for the next action, or by
 * calling SetToolDone. The dropper step runs from the base click through the clip hover to the two
 * dropper hovers, and the fan step runs from the fan hover through three fan taps and two ring
 * taps. Awake must run first, because it caches the slots the fan and ring taps change and hooks
 * those taps to onDown. Progress is kept in fanTouchNum, isFirstTouch, CouldClick and
 * isSanderDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Bone2D;

namespace Level3
{

    public class GameViewController : BaseGameViewController
    {
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        /// <summary>
        /// Slid in to local x 2 one at a time, then dragged to drip onto a target. DragTool2 is
        /// only brought in after DragTool1 has finished and been hidden.
        /// </summary>
        public SpriteDrag DragTool1;
        public SpriteDrag DragTool2;

        /// <summary>
        /// fanArm fades in on the fan hover, tilts on each tap and leaves after the last one.
        /// ringArm fades in on the first ring tap and moves on both taps.
        /// </summary>
        public Armature fanArm;
        public Armature ringArm;
        /// <summary>
        /// baseArm holds the water and latch slots found in Awake and slides away to local x 12 on
        /// the first ring tap. Once it has gone, ringBase slides to local x 0.
        /// </summary>
        public Transform baseArm;
        public Transform ringBase;

        /// <summary>
        /// Set by the gem pickers through displayIndex: OnChangeGem1 sets the big slot and
        /// OnChangeGem2 sets the small one.
        /// </summary>
        public Slot BigGemSlot;
        public Slot SmallGemSlot;

        public SpriteTouch fanTouch;
        public SpriteTouch ringTouch;
        public CollisionTriggerTool ClipTool;
        /// <summary>
        /// World positions the two droppers move to before they tilt and drip.
        /// </summary>
        public Transform dragToolPos;
        public Transform dragToolPos2;

        /// <summary>
        /// One shared sprite, reused by every gem pick to show the picked icon jumping to its slot.
        /// </summary>
        public SpriteRenderer Diamond;
        public ParticleSystem flish;
        public ParticleSystem heart;
        public ParticleSystem diamondParticle;


        /// <summary>
        /// Counts fan taps. It is a float so that fanTouchNum / totalFanTouchNum divides
        /// fractionally: the level-2 water alpha goes 1 - 1/3 ≈ 0.67, then ≈ 0.33, then 0 on the
        /// third tap.
        /// </summary>
        private float fanTouchNum;
        /// <summary>
        /// Number of fan taps before the fan leaves and the ring becomes tappable.
        /// </summary>
        private float totalFanTouchNum = 3;

        // 骨骼
        private Slot silverwater3;
        /// <summary>
        /// Found by path in Awake. The level-2 water slots fade a third per fan tap, and the
        /// level-3 ones turn opaque on each tap. All six, latches included, clear on the first ring
        /// tap.
        /// </summary>
        private Slot goldwater3;
        private Slot silverwater2;
        private Slot goldwater2;
        private Slot latch1;
        private Slot latch12;
        /// <summary>
        /// Set to false when story node "49" starts the music itself, so the story-end handler does
        /// not start the same track again.
        /// </summary>
        private bool needChangeBGMusic = true;
        /// <summary>
        /// Keeps the sander completion from running more than once.
        /// </summary>
        private bool isSanderDone;
        /// <summary>
        /// Set false on the first base click and never set back to true in this class, so that
        /// click sequence runs only once.
        /// </summary>
        private bool CouldClick = true;
        /// <summary>
        /// Splits ring taps into two phases: the first reveals the ring, and the second finishes
        /// the fan tool.
        /// </summary>
        private bool isFirstTouch = true;

        /// <summary>
        /// Starts the opening story and then subscribes to its events. callBack runs when the story
        /// ends. The background music starts there only if node "49" has not already started it.
        /// Each call adds another pair of handlers.
        /// </summary>
        public void ShowStory(System.Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            startStory.StartStory();
            startStory.OnStoryEnd += () => {
                callBack();
                if(needChangeBGMusic)
                    PlayBgMusicGently("BGM/BGM_LV5game_story2", true);
            };

            startStory.OnPlayAnimationCallBack += (gameobj, node) => {
                if(node.Equals("48"))
                {
                    heart.Play();
                }
                if (node.Equals("49"))
                {
                    needChangeBGMusic = false;
                    PlayBgMusicGently("BGM/BGM_LV5game_story2", true);
                }
            };
        }


        /// <summary>
        /// Transform.Find returns null when a path is missing, so a missing slot path makes
        /// GetComponent throw here.
        /// </summary>
        private void Awake()
        {
            silverwater3 = baseArm.Find("slots/silverwater3").GetComponent<Slot>();
            goldwater3 = baseArm.Find("slots/goldwater3").GetComponent<Slot>();
            silverwater2 = baseArm.Find("slots/silverwater2").GetComponent<Slot>();
            goldwater2 = baseArm.Find("slots/goldwater2").GetComponent<Slot>();

            latch1 = baseArm.Find("slots/latch1").GetComponent<Slot>();
            latch12 = baseArm.Find("slots/latch12").GetComponent<Slot>();

            fanTouch.onDown.AddListener(OnFanTouch);
            ringTouch.onDown.AddListener(OnRingTouch);

        }

        protected override void Start()
        {
            base.Start();

        }

        /// <summary>
        /// Keyboard shortcuts: A jumps straight to the completion sequence, skipping all tool
        /// steps, and Q and W start the opening and closing stories.
        /// </summary>
        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();
            }

            if(Input.GetKeyDown(KeyCode.Q))
            {
                startStory.StartStory();
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                finishStory.StartStory();
            }
        }


        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }


        /// <summary>
        /// Zooms only the container, to scale 1.5 in 0.4 s; bg keeps its scale and position.
        /// </summary>
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Container and bg are tweened together with the same duration and ease. The callback is
        /// attached only to the container move, which ends at the same time as the other tweens.
        /// </summary>
        public void ZoomInHead(System.Action callback = null)
        {
            float zoomTime = 2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(1.3f, zoomTime).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), zoomTime).SetEase(ease).OnComplete(() => {
                if (callback != null)
                    callback();
            });

            bg.DOScale(1.2f, zoomTime).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), zoomTime).SetEase(ease);
        }


        /// <summary>
        /// Returns container and bg to scale 1 at the origin over 1.2 s, undoing either zoom-in.
        /// </summary>
        public void ZoomOut(System.Action callback = null)
        {
            float zoomTime = 1.2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(1f, zoomTime).SetEase(ease);
            container.DOLocalMove(Vector3.zero, zoomTime).SetEase(ease).OnComplete(() => {
                if (callback != null)
                    callback();
            }) ;

            bg.DOScale(1f, zoomTime).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, zoomTime).SetEase(ease);
        }


        private void ShowMainArmature()
        {

        }

        /// <summary>
        /// The collider the tool is currently over must have an "Arrow" child. Hiding it removes
        /// the pointer for this target.
        /// </summary>
        public void OnTool1BaseHover(CollisionTriggerTool tool)
        {
            Transform tf = tool.currentCollider.transform;
            tf.Find("Arrow").gameObject.SetActive(false);
        }

        public void OnTool1BaseClick(CollisionTriggerTool tool)
        {
            if(!CouldClick)
                return;

            CouldClick = false;
            AudioManager.Instance.PlaySoundEffect("Vo/53");
            AudioManager.Instance.PlaySoundEffect("fly");
            // DragTool1 overshoots to local x 2 (OutBack). Only after it settles and shakes does
            // the base shrink away and the clip grow in.
            DragTool1.transform.DOLocalMoveX(2f, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
                // 夹子摇晃一下
                Shake(DragTool1.transform, () => {

                    tool.transform.DOScale(Vector4.zero, 0.5f).OnComplete(()=> {
                        ClipTool.transform.DOScale(Vector4.one, 0.5f).OnComplete(()=> {
                            LevelPageManager.Instance.uiController.ShowHandTip(ClipTool.transform.position, DragTool1.transform.position);
                            // The clip can be touched only from here on, after the hand tip points
                            // from the clip to the first dropper.
                            ClipTool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
                        });
                    });

                });

            });
        }

        /// <summary>
        /// 吸取器滴水
        /// </summary>
        /// <param name="tool">Tool.</param>
        public void OnDragToolHover1(GameObject tool, GameObject target)
        {
            target.transform.Find("Arrow").gameObject.SetActive(false);
            // Drag is paused so the player cannot pull the dropper away while it moves, tilts and
            // drips.
            DragTool1.PauseDragState();
            tool.transform.DOMove(dragToolPos.position, 0.5f).OnComplete(() => {
                tool.transform.DOLocalRotate(new Vector3(0, 0, 50), 0.5f).OnComplete(()=> {
                    ParticleSystem water = tool.GetComponentInChildren<ParticleSystem>();
                    water.Play();
                    AudioManager.Instance.PlaySoundEffect("LV3/water_ropy");
                    Slot goldwater = tool.transform.Find("pliers/slots/goldwater1").GetComponent<Slot>();
                    Slot hoverSlot = target.GetComponentInParent<Slot>();

                    // The dropper's own liquid fades out while the target slot fades in, both over
                    // 3 s.
                    CommonToolLogicManager.Instance.HandleSlotAlphaChange(goldwater, Color.clear, 3f);
                    CommonToolLogicManager.Instance.HandleSlotAlphaChange(hoverSlot, Color.white, 3f, () => {

                        LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(target.transform.position);
                    });
                    // 3秒后，工具回退
                    tool.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f).SetDelay(3f).OnComplete(() => {
                        AudioManager.Instance.PlaySoundEffect("fly");
                        tool.transform.DOLocalMoveX(6f, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
                            tool.SetActive(false);
                            AudioManager.Instance.PlaySoundEffect("fly");
                            // The second dropper is brought in only after the first has left and
                            // been deactivated.
                            DragTool2.transform.DOLocalMoveX(2f, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
                                // 夹子摇晃一下
                                Shake(DragTool2.transform, () => {

                                    LevelPageManager.Instance.uiController.ShowHandTip(ClipTool.transform.position, DragTool2.transform.position);
                                    ClipTool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
                                    // Drag on the clip is re-enabled so it can be used on the
                                    // second dropper.
                                    ClipTool.SetDragEnable(true);

                                });


                            });

                        });

                    });
                });

            });
        }

        /// <summary>
        /// Same drip sequence as OnDragToolHover1 but at dragToolPos2. Instead of bringing in
        /// another dropper, it ends the dropper step.
        /// </summary>
        public void OnDragToolHover2(GameObject tool, GameObject target)
        {
            target.transform.Find("Arrow").gameObject.SetActive(false);
            DragTool2.PauseDragState();
            tool.transform.DOMove(dragToolPos2.position, 0.5f).OnComplete(() => {
                tool.transform.DOLocalRotate(new Vector3(0, 0, 50), 0.5f).OnComplete(()=> {
                    ParticleSystem water = tool.GetComponentInChildren<ParticleSystem>();
                    water.Play();
                    AudioManager.Instance.PlaySoundEffect("LV3/water_ropy");
                    Slot goldwater = tool.transform.Find("pliers/slots/goldwater1").GetComponent<Slot>();
                    Slot hoverSlot = target.GetComponentInParent<Slot>();

                    CommonToolLogicManager.Instance.HandleSlotAlphaChange(goldwater, Color.clear, 3f);
                    CommonToolLogicManager.Instance.HandleSlotAlphaChange(hoverSlot, Color.white, 3f,()=>{

                        LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(target.transform.position);

                    });
                    // 3秒后，工具回退
                    tool.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f).SetDelay(3f).OnComplete(() => {
                        tool.transform.DOLocalMoveX(6f, 0.5f).SetEase(Ease.InBack).OnComplete(()=> {
                            // allToolsDic must contain "FanTool" and "BaseTool", or the lookups
                            // here throw.
                            ShowToolTip(allToolsDic["FanTool"].GetComponent<CollisionTriggerTool>());
                            tool.SetActive(false);

                            // The clip shrinks away and the base grows back before BaseTool is
                            // marked done.
                            ClipTool.transform.DOScale(Vector4.zero, 0.5f).OnComplete(() => {
                                 allToolsDic["BaseTool"].transform.DOScale(Vector4.one, 0.5f).OnComplete(()=> {
                                    SetToolDone("BaseTool", true, true, 0, true);
                                 });

                            });
                        });

                    });
                });

            });
        }
        /// <summary>
        /// 开启SpriteDragTool
        /// </summary>
        private void EnableSpriteDragTool(SpriteDrag tool)
        {
            // The dropper's collider is switched on here, so it can only be dragged after the clip
            // has worked on it. The hand tip points to the first entry of specifiedTargets, which
            // must not be empty.
            tool.GetComponent<CircleCollider2D>().enabled = true;
            Transform target = tool.GetComponent<SpriteDragHoverListener>().specifiedTargets[0].transform;
            LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, target.position);
        }


        public void OnTool6ClipHover(CollisionTriggerTool tool)
        {
            // The hovered target sits under both the Armature that plays the clip animation and
            // the SpriteDrag that is enabled afterwards.
            Transform  currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            LevelPageManager.Instance.uiController.HideHandTip();
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
                tool.drager.BackPosition();
                Armature arm = currentTarget.GetComponentInParent<Armature>();
                // "work" plays first, then "standby2". The dropper is enabled only after the
                // second animation finishes.
                arm.PlayAnimation("work", ()=> {
                    AudioManager.Instance.PlaySoundEffect("needle");
                    arm.PlayAnimation("standby2", () => {
                        EnableSpriteDragTool(currentTarget.GetComponentInParent<SpriteDrag>());
                        LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(currentTarget.position);
                    },0);
                },0);


            }, 0.2f);
        }


        #region fan
        public void OnTool2FanHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            // The fan becomes tappable only after it has faded in over 0.3 s and shaken.
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
                tool.drager.BackPosition();
                CommonToolLogicManager.Instance.HandleArmatureAlphaChange(fanArm, Color.white, 0.3f, ()=> {
                    Shake(fanArm.transform, ()=> {
                        LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(currentTarget.position);
                        EnableSpriteTouch(fanTouch, true);

                    });
                });

            }, 0.2f);
        }


        private void OnFanTouch()
        {
            // Touch is turned off at once and back on only when the tilt tweens finish, so taps
            // during the animation are not counted.
            EnableSpriteTouch(fanTouch, false);
            AudioManager.Instance.PlaySoundEffect("drop");

            LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(fanTouch.transform.position);

            // 露珠数量显示
            // 2. 角度恢复，不可点击
            // 3. 达到第三次后，工具消失，不可点击
            fanTouchNum ++;
            fanArm.transform.DOLocalRotate(new Vector3(80, 0,0), 0.3f).OnComplete(() => {
                // The level-3 water is set fully opaque at once on every tap, while the level-2
                // water fades in steps.
                silverwater3.color = new Color(1, 1, 1, 1);
                goldwater3.color = new Color(1, 1, 1, 1);

                CommonToolLogicManager.Instance.HandleSlotAlphaChange(silverwater2, new Color(1, 1, 1, 1- fanTouchNum / totalFanTouchNum), 0.3f);
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(goldwater2, new Color(1, 1, 1, 1 - fanTouchNum / totalFanTouchNum), 0.3f);

                fanArm.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f).OnComplete(() => {
                    // After the third tap (3 >= 3) the fan moves off to local x 6 and is
                    // deactivated. Only then is the ring touch enabled; fanTouch stays off.
                    if (fanTouchNum >= totalFanTouchNum)
                    {
                        //扇子移走
                        fanArm.transform.DOLocalMoveX(6f, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
                            fanArm.gameObject.SetActive(false);
                            EnableSpriteTouch(ringTouch, true);
                        });
                    }
                    else
                    {
                        EnableSpriteTouch(fanTouch, true);
                    }
                });
            });
        }

        #endregion


        #region ring

        private void OnRingTouch()
        {
            // Disabled on every tap. Only the first-tap branch turns it back on, so the ring can
            // be tapped just twice.
            EnableSpriteTouch(ringTouch, false);

            AudioManager.Instance.PlaySoundEffect("drop");
            LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(ringTouch.transform.position);

            if(isFirstTouch)
            {

                isFirstTouch = false;

                // All six cached slots are cleared before the ring fades in.
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(goldwater2, Color.clear, 0.3f);
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(goldwater3, Color.clear, 0.3f);
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(silverwater2, Color.clear, 0.3f);
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(silverwater3, Color.clear, 0.3f);
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(latch1, Color.clear, 0.3f);
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(latch12, Color.clear, 0.3f);
               
                CommonToolLogicManager.Instance.HandleArmatureAlphaChange(ringArm, Color.white, 0.3f, () => {
                    ringArm.transform.DOLocalMoveY(1f, 0.5f).OnComplete(()=> {
                        Shake(ringArm.transform, () =>
                        {
                            currentShakeTarget = null;
                            // The ring becomes tappable again only after baseArm has moved off to
                            // local x 12. ringBase then slides to local x 0 over 0.5 s.
                            baseArm.DOLocalMoveX(12f, 0.5f).OnComplete(() =>
                            {
                                ringBase.DOLocalMoveX(0f, 0.5f);
                                EnableSpriteTouch(ringTouch, true);
                            });
                            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(ringTouch.transform.position);

                        });
                    });
                    

                });

            }
            else
            {
                // Second tap: the ring drops back down by 1 and shakes, and only then is FanTool
                // marked done.
                ringArm.transform.DOLocalMoveY(-1f, 0.5f).OnComplete(() => {
                    Shake(ringArm.transform, () =>
                    {
                        LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(ringTouch.transform.position);

                        SetToolDone("FanTool", true, true, 0, true);
                    });
                });
            }

        }


        #endregion


        #region sander
        public void OnTool3SanderHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            // The guard makes the completion run once even if the erase callback is invoked again.
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, ()=> {
                if (isSanderDone)
                    return;
                SetToolDone("SanderTool", true, true, 0, true);
                LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(SmallGemSlot.transform.position);

                isSanderDone = true;
            }, 0.005f, true, true);
        }
        #endregion


        #region gem1
        public void OnTool4Gem1Hover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
                AudioManager.Instance.PlaySoundEffect("bulb");
                tool.drager.BackPosition();
                // Opens the second bar at index 0. Picks made there for the big gem are applied
                // through OnChangeGem1.
                LevelPageManager.Instance.uiController.ShowSecondBar(0);
                AudioManager.Instance.PlaySoundEffect("Vo/55");

            }, 0.2f);
        }

        /// <summary>
        /// Flies a copy of the picked icon to the gem slot it changes, then hides it and puts it back.
        /// go must have an "Icon" child with an Image.
        /// </summary>
        private void DiamondShow(GameObject go, Slot slot, System.Action callBack)
        {
            // The sprite is placed before it is activated, so it never shows at its old position.
            Diamond.transform.position = go.transform.position;
            Diamond.gameObject.SetActive(true);
            Diamond.sprite = go.transform.Find("Icon").GetComponent<Image>().sprite;

            // A 1 s jump to the slot with power 2 and two hops. Afterwards the sprite is hidden
            // and moved back to the picked item.
            Diamond.transform.DOJump(slot.transform.position, 2, 2, 1).OnComplete(()=> {
                Diamond.gameObject.SetActive(false);
                Diamond.transform.position = go.transform.position;
                callBack();
            });
        }

        public void OnChangeGem1(GameObject go)
        {
            DiamondShow(go, BigGemSlot, ()=> {
                AudioManager.Instance.PlaySoundEffect("bulb");
                // The picked item's position among its siblings becomes the slot's displayIndex.
                // For example, the third child gives index 2.
                int index = DisplayGameObjects.GetIndexInParent(go);
                BigGemSlot.displayIndex = index;
                LevelPageManager.Instance.PlayRandomSoundImmediately();
                // Stopping first makes the particle restart from the beginning even if it is still
                // playing.
                diamondParticle.Stop();
                diamondParticle.Play();
            });
        }

        public void OnGem1Confirmed()
        {
            CollisionTriggerTool tool = allToolsDic["Gem1Tool"].GetComponent<CollisionTriggerTool>();
            // Drag is re-enabled on the gem tool before it is marked done.
            tool.SetDragEnable(true);
            SetToolDone("Gem1Tool", true, true, 0, true);
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(BigGemSlot.transform.position);

        }

        #endregion


        #region gem2
        public void OnTool5Gem2Hover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
                AudioManager.Instance.PlaySoundEffect("bulb");
                tool.drager.BackPosition();
                // Index 1 opens the bar used for the small gem, whose picks are applied by
                // OnChangeGem2.
                LevelPageManager.Instance.uiController.ShowSecondBar(1);
                AudioManager.Instance.PlaySoundEffect("Vo/55");
            }, 0.2f);
        }

        public void OnChangeGem2(GameObject go)
        {
            // Same as OnChangeGem1, but for the small gem slot and without the extra random sound.
            DiamondShow(go, SmallGemSlot, () => {
                AudioManager.Instance.PlaySoundEffect("bulb");
                int index = DisplayGameObjects.GetIndexInParent(go);
                SmallGemSlot.displayIndex = index;
                diamondParticle.Stop();
                diamondParticle.Play();
            });

        }

        public void OnGem2Confirmed()
        {
            CollisionTriggerTool tool = allToolsDic["Gem2Tool"].GetComponent<CollisionTriggerTool>();
            tool.SetDragEnable(true);
            SetToolDone("Gem2Tool", true, true, 0, true);
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(SmallGemSlot.transform.position);

        }
        #endregion



        protected override void OnAllToolsDone()
        {
            // Hides the shared gem sprite in case a pick is still in flight.
            Diamond.gameObject.SetActive(false);
            AudioManager.Instance.PlaySoundEffect("Vo/57");
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.transform.position);
            // Also reached through the A key in Update, so the closing sequence can start with
            // tool steps unfinished.
            StartCoroutine(StartFinishStory());

        }

        IEnumerator StartFinishStory()
        {
            // Pauses 1 s, hides the bars, then pauses 0.7 s before the closing story begins.
            yield return new WaitForSeconds(1f);
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn();
            yield return new WaitForSeconds(0.7f);
            // The story is enabled and set to full scale before it starts, so it is visible and
            // running.
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            // Handlers are attached after StartStory. The story end goes to OnGameDone, and nodes
            // "62_1" and "62_2" trigger the shine and the delayed heart effects.
            finishStory.OnStoryEnd += OnGameDone;
            finishStory.OnPlayAnimationCallBack += (gameobj, node) => {
                if (node.Equals("62_1"))
                {
                    flish.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny_2",1f, 6.5f);
                }
                if (node.Equals("62_2"))
                {
                    // The heart particle plays 2 s after node "62_2".
                    StartCoroutine(DelayCallBack(2f, () => {
                        heart.Play();
                    }));
                }
            };
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }

    }

}

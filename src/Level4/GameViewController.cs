/*
 * Runs a dressing level on one Spine skeleton: an intro story, five body measurements, a shoe
 * fitting, garment try-ons, a satisfied-or-not choice and a closing story. During measuring,
 * PlayRulerAnim plays the intro for a body position, ShowRulerTool arms RulerTool, and
 * OnRularHover wires a LineDrag whose finish increments rulerNum and starts the next position
 * until RulerFinish reveals ShoeTool. Try-ons go through ClothClickEvent, OnSizeClick and the
 * per-size handlers, and WalkIn uses isInRoom, preClothType and isFirstWear to decide whether a
 * walk-in animation plays first. Delayed sounds are started through DelayCallBack coroutines and
 * check isFinishCloth, which GameFinishClick sets before it starts the finish story.
 */
using DG.Tweening;
using GameUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Level4
{
    /// <summary>
    /// Level controller whose public methods are called by UI buttons, tool hover callbacks and
    /// popups, and whose private handlers chain animation callbacks so that each step starts only
    /// after the previous Spine animation's duration has passed.
    /// </summary>
    public class GameViewController : BaseGameViewController
    {

        /// <summary>
        /// Both the current selection and the last finished outfit use this type; Shoe is the
        /// starting value of both fields, so size picks go to the shoe branch and WalkIn picks its
        /// first branch until a garment is chosen.
        /// </summary>
        enum ClothTypeEnum
        {
            clothNormal,
            ClothSmall,
            ClothLarge,
            Shoe
        }

        /// <summary>
        /// The numeric values 0 to 4 give the measuring order, index rulerDragers, and equal
        /// rulerNum after that many measurements, so PlayRulerAnim(rulerNum) always starts the next
        /// position.
        /// </summary>
        enum PositionEnum
        {
            Shoulder,
            Arm,
            Chest,
            Waist,
            Leg
        }
        /// <summary>
        /// startStory is played by ShowStory; finishStory is started by StartFinishStory.
        /// </summary>
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        public RectTransform btnStore;
        public RectTransform btnHome;
        public RectTransform btnMoregame;

        /// <summary>
        /// RulerTool is destroyed in RulerFinish, so nothing may touch it once the fifth
        /// measurement is done; ShoeTool is scaled up to one at that point.
        /// </summary>
        public CollisionTriggerTool RulerTool;
        public CollisionTriggerTool ShoeTool;

        public RectTransform BottomUI;
        public RectTransform SizeUI;
        public Transform SizeGroup;
        public Transform Evaluate;

        /// <summary>
        /// FinishBtn ends the level from its touch-down listener (set in Awake); it is grown by
        /// OnClickEvaluate and shrunk again in StartFinishStory.
        /// </summary>
        public UITouchScale FinishBtn;
        public SpriteTouch BeltTouch;
        public SpriteTouch BowTouch;

        /// <summary>
        /// Every animation goes through PlayAnimation on this skeleton, which clears all its tracks
        /// first, so only one sequence plays at a time.
        /// </summary>
        public SkeletonAnimation dressArm;
        public Transform SizeNumberUI;
        public ParticleSystem BlingParticle;
        /// <summary>
        /// Both paths are restarted at the start and end of an outfit change, and GameFinishClick
        /// stops the ParticleSystem on each of their objects.
        /// </summary>
        public DOTweenPath changeClohPath;
        public DOTweenPath changeClohPath2;

        /// <summary>
        /// When true, WalkIn runs its callback at once with no walk animation; it becomes true
        /// after a walk-in finishes and is cleared when an outfit sequence finishes.
        /// </summary>
        bool isInRoom = false;
        /// <summary>
        /// Last finished outfit, set only when an outfit sequence completes; WalkIn uses it to
        /// choose which exit/walk animation plays next.
        /// </summary>
        ClothTypeEnum preClothType = ClothTypeEnum.Shoe;
        /// <summary>
        /// Set by ClothClickEvent; read by OnSizeClick to route a size pick and by OnClickEvaluate
        /// to choose the reaction animation.
        /// </summary>
        ClothTypeEnum curClothType = ClothTypeEnum.Shoe;
        /// <summary>
        /// The array of five made here is replaced in Awake by the LineDrag children of
        /// lineDragerContainer, in hierarchy order; indexes 0 to 4 are used, so that container
        /// needs at least five.
        /// </summary>
        LineDrag[] rulerDragers = new LineDrag[5];

        /// <summary>
        /// Number of completed measurements; it also names the icon to reveal, e.g. the first
        /// finish sets it to 1 and shows numberGroup/number1.
        /// </summary>
        int rulerNum;
        /// <summary>
        /// Makes the first WalkIn call play "7walk" whatever preClothType holds, then is cleared.
        /// </summary>
        bool isFirstWear = true;
        /// <summary>
        /// Set by GameFinishClick so that walk and curtain sounds still waiting on their delay do
        /// not start after the level ends.
        /// </summary>
        bool isFinishCloth;
        private int shoeIndex = 1;

        public int ShoeIndex
        {
            get { return shoeIndex; }
            set { shoeIndex = value; }
        }

        /// <summary>
        /// Caches the line drags and subscribes the finish button, bow and belt listeners once,
        /// before Start and before any story or tool can fire them.
        /// </summary>
        private void Awake()
        {
            rulerDragers = container.Find("lineDragerContainer").GetComponentsInChildren<LineDrag>();
            FinishBtn.onTouchDown.AddListener(GameFinishClick);
            BowTouch.onDown.AddListener(OnBowTouch);
            BeltTouch.onDown.AddListener(OnBeltTouch);
        }
        #region Start Story


        /// <summary>
        /// Plays the rope sound and starts the intro; when it ends, three rope sounds at 0, 0.2 and
        /// 0.4 s go with the store, home and more-games buttons sliding to y -60 at 0.1 s steps,
        /// SizeNumberUI opens vertically, and the shoulder measurement begins.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
                btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
                btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
                btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
                SizeNumberUI.DOScaleY(1, 0.5f).SetEase(Ease.OutBack);
                PlayRulerAnim((int)PositionEnum.Shoulder);
            };
        }

        protected override void Start()
        {
            base.Start();
        }
        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }
        #endregion

        /// <summary>
        /// Scales container to 1.5 and moves it over 0.4 s; unlike the other zooms it leaves bg
        /// untouched and has no callback.
        /// </summary>
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutCubic);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutCubic);
        }

        /// <summary>
        /// Scales and moves container and bg together over 2 s; the callback runs when the
        /// container move completes, since all four tweens share that duration.
        /// </summary>
        public void ZoomInHead(Action callback = null)
        {
            float time = 2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(1.3f, time).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), time).SetEase(ease).OnComplete(() =>
            {
                if (callback != null) callback();
            });

            bg.DOScale(1.2f, time).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), time).SetEase(ease);
        }

        /// <summary>
        /// Returns container and bg to scale 1 at the origin over 1.2 s, calling back when the
        /// container move completes.
        /// </summary>
        public void ZoomOut(Action callback = null)
        {
            float time = 1.2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(1, time).SetEase(ease);
            container.DOLocalMove(Vector3.zero, time).SetEase(ease).OnComplete(() =>
            {
                if (callback != null) callback();
            });

            bg.DOScale(1, time).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, time).SetEase(ease);
        }


        void ShowMainArmature()
        {

        }

        /// <summary>
        /// Keyboard shortcuts: A runs the end sequence, Q replays the intro story, W starts the
        /// finish story directly.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                startStory.StartStory();
            }

            if (Input.GetKeyDown(KeyCode.W))
            {
                finishStory.StartStory();
            }
        }

        /// <summary>
        /// Clears every track so the new animation replaces whatever was playing, then looks up its
        /// duration by name in the skeleton data; the callback runs after that many seconds, not on
        /// a Spine completion event. If the name is missing, time stays 0 and the callback runs
        /// after no wait. Looping calls here pass no callback, since one would fire after a single
        /// cycle.
        /// </summary>
        void PlayAnimation(string animName, bool loop = false, System.Action callBack = null)
        {
            dressArm.AnimationState.ClearTracks();
            dressArm.PlayAnimation(animName, loop);
            float time = 0f;
            foreach (var item in dressArm.skeleton.Data.animations)
            {
                if (item.name.Equals(animName))
                {
                    time = item.duration;
                }
            }
            if (null != callBack)
                StartCoroutine(DelayCallBack(time, callBack));
        }

        /// <summary>
        /// Every position except the shoulder first plays the previous position's "over" animation,
        /// then its own intro, then shows the ruler and loops the standby. The shoulder branch
        /// instead scales RulerTool up from its initial scale, because the tool has not appeared
        /// yet, and registers the target itself.
        /// </summary>
        void PlayRulerAnim(int index)
        {
       
            switch ((PositionEnum)index)
            {
                case PositionEnum.Shoulder:
                    PlayAnimation("2shoulder", false, () =>
                    {
                        RulerTool.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            // The drop target is the "rulerTarget" child of the drag's parent, and
                            // its "Arrow" child is passed as the hint shown with the collider.
                            CircleCollider2D target = rulerDragers[(int)PositionEnum.Shoulder].transform.parent.Find("rulerTarget").GetComponent<CircleCollider2D>();
                            RulerTool.AddCollider(target, target.transform.Find("Arrow").gameObject);
                            LevelPageManager.Instance.uiController.ShowHandTip(RulerTool.transform.position, target.transform.position, 0.5f);
                        });
                        // The standby loop starts as soon as the scale tween starts, not after it
                        // completes.
                        PlayAnimation("2shoulderstandby", true);
                    });
                    break;
                case PositionEnum.Arm:
                    PlayAnimation("2shoulderover", false, () =>
                    {
                        PlayAnimation("3arm", false, () =>
                        {
                            ShowRulerTool((int)PositionEnum.Arm);
                            PlayAnimation("3armstandby", true);
                        });
                    });
                    break;
                case PositionEnum.Chest:
                    PlayAnimation("3armover", false, () =>
                    {
                        PlayAnimation("4chest", false, () =>
                        {
                            ShowRulerTool((int)PositionEnum.Chest);
                            PlayAnimation("4cheststandby", true);
                        });
                    });
                    break;
                case PositionEnum.Waist:
                    PlayAnimation("4chestover", false, () =>
                    {
                        PlayAnimation("5waist", false, () =>
                        {
                            ShowRulerTool((int)PositionEnum.Waist);
                            PlayAnimation("5waiststandby", true);
                        });
                    });
                    break;
                case PositionEnum.Leg:
                    PlayAnimation("5waistover", false, () =>
                    {
                        PlayAnimation("6leg", false, () =>
                        {
                            ShowRulerTool((int)PositionEnum.Leg);
                            PlayAnimation("6legstandby", true);
                        });
                    });
                    break;
            }
        }
        /// <summary>
        /// Hides SizeUI, then shows BottomUI after 0.7 s, longer than the 0.5 s hide tween, so the
        /// two panels do not move at once.
        /// </summary>
        public void ShowClothUI()
        {
            HideBottomUI(SizeUI);
            StartCoroutine(DelayCallBack(0.7f, () => { ShowBottomUI(BottomUI); }));
        }
        #region Ruler
        /// <summary>
        /// Fades the tool image back in over 0.1 s, since OnRularHover made it transparent after
        /// the previous measurement, and only then re-enables dragging and registers the next
        /// target.
        /// </summary>
        void ShowRulerTool(int index)
        {
            RulerTool.transform.Find("Tool").GetComponent<Image>().DOFade(1, 0.1f).OnComplete(() =>
            {
                RulerTool.SetDragEnable(true);
                CircleCollider2D target = rulerDragers[index].transform.parent.Find("rulerTarget").GetComponent<CircleCollider2D>();
                RulerTool.AddCollider(target, target.transform.Find("Arrow").gameObject);
                LevelPageManager.Instance.uiController.ShowHandTip(RulerTool.transform.position, target.transform.position, 0.5f);
            });
        }

        void RulerFinish()
        {
            // Fires a burst at the number panel, plays the leg exit, and on completion closes
            // SizeNumberUI and then grows ShoeTool with its hint; the idle loop starts at once
            // while those tweens run. RulerTool is destroyed immediately, before the leg exit
            // ends.
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(SizeNumberUI.position, true);
            PlayAnimation("6legover", false, () =>
            {
                SizeNumberUI.DOScaleY(0, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    ShoeTool.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        ShowToolTip(ShoeTool);
                    });
                });
                PlayAnimation("1standby", true);
            });
            Destroy(RulerTool.gameObject);
        }

        /// <summary>
        /// Hides the hover arrow and moves the tool onto the target over 0.2 s; afterwards it
        /// removes the collider, shows ruler2 and ruler3, turns on ruler2's collider so it can be
        /// dragged to targetPos, hides the tool image and sends the tool back to its start.
        /// </summary>
        public void OnRularHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                tool.RemoveCurrentCollider(delegate { }, true);
                Transform target = currentTarget.parent;
                SpriteRenderer ruler2 = target.Find("ruler2").GetComponent<SpriteRenderer>();
                SpriteRenderer ruler3 = target.Find("ruler3").GetComponent<SpriteRenderer>();
                Transform targetPos = target.Find("targetPos");

                LineDrag drag = ruler2.GetComponent<LineDrag>();
                ruler2.enabled = true;
                ruler3.enabled = true;
                ruler2.GetComponent<CircleCollider2D>().enabled = true;

                LevelPageManager.Instance.uiController.ShowHandTip(ruler2.transform.position, targetPos.position, 0.5f);

                tool.transform.Find("Tool").GetComponent<Image>().color = new Color(1, 1, 1, 0);
                tool.drager.BackPosition();

                // Each position has its own LineDrag, so these handlers are attached once per
                // measurement.
                drag.OnFirstDrag += () =>
                {
                    LevelPageManager.Instance.uiController.HideHandTip();
                    AudioManager.Instance.PlaySoundEffect("drop", 1);
                };
                //放置好尺子之后
                drag.OnFinished += () =>
                {
                    // Marks the placed ruler by showing the magnifier under targetPos.
                    drag.transform.parent.Find("targetPos/magnifier").gameObject.SetActive(true);

                    PlaySoundDrop();
                    // Example: the third finish sets rulerNum to 3, shows number3 and calls
                    // PlayRulerAnim(3), the waist; the fifth shows number5 and calls RulerFinish
                    // instead.
                    rulerNum++;
                    // Waits 2 s before revealing the number and moving on; the drop sounds from
                    // PlaySoundDrop at 0.8 and 1.6 s fall inside this wait, the one at 2.4 s after
                    // it.
                    StartCoroutine(DelayCallBack(2f, () =>
                    {
                        LevelPageManager.Instance.PlayRandomSoundImmediately();
                        Transform numberIcon = SizeNumberUI.Find(string.Format("numberGroup/number{0}", rulerNum));
                        numberIcon.gameObject.SetActive(true);
                        LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(numberIcon.position, true);
                        if (rulerNum >= 5)
                        {
                            RulerFinish();
                        }
                        else
                        {
                            PlayRulerAnim(rulerNum);
                        }
                    }));
                };

            }, 0.2f, Vector3.zero);
        }

        /// <summary>
        /// Three drop sounds 0.8 s apart, at 0.8, 1.6 and 2.4 s.
        /// </summary>
        public void PlaySoundDrop()
        {
            AudioManager.Instance.PlaySoundEffect("drop", 1, 0.8F);
            AudioManager.Instance.PlaySoundEffect("drop", 1, 1.6F);
            AudioManager.Instance.PlaySoundEffect("drop", 1, 2.4F);
        }
        #endregion

        #region Shoe
        /// <summary>
        /// Hides the arrow and moves the shoe tool onto the target, then fades its image and
        /// returns it; SizeUI slides in at once without waiting for the move, and since
        /// curClothType is still Shoe the size picks go to the shoe branch.
        /// </summary>
        public void OnShoeHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                tool.GetComponent<Image>().DOFade(0, 0.1f);
                tool.drager.BackPosition();
            }, 0.2f, Vector3.zero);
            ShowBottomUI(SizeUI);
            AudioManager.Instance.PlaySoundEffect("Vo/70", 1, 1);
        }

        /// <summary>
        /// Opens the shoe popup anchored at the tool's transform.
        /// </summary>
        public void OnShoeClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<ShoePopup>("ShoePopup", tool.transform);
        }

        /// <summary>
        /// Uses the default showSizeUI, so the size picker opens with S hidden by InitSizeUI.
        /// </summary>
        public void OnClothLargeBtnClick()
        {
            ClothClickEvent(ClothTypeEnum.ClothLarge);
         
        }
        public void OnClothSmallBtnClick()
        {
            ClothClickEvent(ClothTypeEnum.ClothSmall);
        }

        /// <summary>
        /// The normal garment has no size choice, so the picker stays closed and the try-on starts
        /// at once.
        /// </summary>
        public void OnClothNormalBtnClick()
        {
            ClothClickEvent(ClothTypeEnum.clothNormal, false);

            OnClothNormalSizeClick();
          
        }



        void ChangeClothType(ClothTypeEnum type)
        {
            curClothType = type;
        }

        /// <summary>
        /// Order matters: the type is set first so InitSizeUI and the later size pick see it; the
        /// picker appears 0.7 s after BottomUI starts its 0.5 s hide.
        /// </summary>
        void ClothClickEvent(ClothTypeEnum curType,bool showSizeUI = true)
        {
            ChangeClothType(curType);
            InitSizeUI(curType);
            HideBottomUI(BottomUI);
            if (showSizeUI)
            {
                StartCoroutine(DelayCallBack(0.7f, () => { ShowBottomUI(SizeUI); }));
            }
        }
        /// <summary>
        /// 试鞋
        /// </summary>
        public void OnSizeClick(GameObject go)
        {
            // go.name is the size key ("S", "M" or "L"); each branch sets a display index on the
            // icon_cloth_2 slot, and SizeUI is hidden after every pick, leaving each handler to
            // decide which panel comes back.
            switch (curClothType)
            {
                case ClothTypeEnum.Shoe:
                    OnShoeSizeClick(go.name);
                    dressArm.ChangeSlotDisplay("icon_cloth_2", 0);
                    break;
                case ClothTypeEnum.ClothLarge:
                    dressArm.ChangeSlotDisplay("icon_cloth_2", 2);
                    OnClothLargeSizeClick(go.name);
                    break;
                case ClothTypeEnum.ClothSmall:
                    dressArm.ChangeSlotDisplay("icon_cloth_2", 1);
                    OnClothSmallSizeClick(go.name);
                    break;
                default:
                    dressArm.ChangeSlotDisplay("icon_cloth_2", -1);
                    break;
            }
            HideBottomUI(SizeUI);
        }
        /// <summary>
        /// S and L play a reaction and reopen SizeUI for another try; M plays the fitting
        /// animation, brings back BottomUI and shows SizeUI's BackButton; any other name is only
        /// logged as an error.
        /// </summary>
        void OnShoeSizeClick(string size)
        {
            switch (size)
            {
                case "S":
                    AudioManager.Instance.PlaySoundEffect("Vo/74", 1);
                    PlayAnimation("11smallshoes74", false, () =>
                    {
                        ShowBottomUI(SizeUI);
                    });
                    break;
                case "L":
                    AudioManager.Instance.PlaySoundEffect("Vo/73", 1);
                    PlayAnimation("11bigshoes73", false, () =>
                    {
                        ShowBottomUI(SizeUI);
                    });
                    break;
                case "M":
                    LevelPageManager.Instance.PlayRandomSoundImmediately();
                    PlayAnimation("11rightllshoes", false, () =>
                    {
                        ShowBottomUI(BottomUI);
                        SizeUI.Find("BackButton").gameObject.SetActive(true);

                    });
                    break;
                default:
                    Debug.LogError(size);
                    break;
            }
        }
        /// <summary>
        /// The shiny sound starts 0.5 s after the call.
        /// </summary>
        void PlayClothSound()
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny_3", 1, 0.5f);
        }
        #endregion

        #region Cloth
        /// <summary>
        /// L walks in and plays a two-part sequence, after which the outfit is recorded and SizeUI
        /// reopens; any other size, in practice M since S is hidden, walks in and arms the belt
        /// touch with a hint, and OnBeltTouch then opens BeltPopup.
        /// </summary>
        void OnClothLargeSizeClick(string size)
        {
            switch (size)
            {
                case "L":
                    WalkIn(() =>
                    {
                        // Delays are measured from when this callback runs, after any walk-in:
                        // voice at 3.2 s, scared sound at 3.9 s, walk sound from 2 s to 4 s.
                        AudioManager.Instance.PlaySoundEffect("Vo/73", 1, 3.2f); AudioManager.Instance.PlaySoundEffect("scared", 1, 3.9f);
                        PlayWalkSound(2f);
                        StopWalkSound(4f);
                        BlingParticle.Play();
                        changeClohPath.DORestart(false);
                        PlayClothSound();
                        AudioManager.Instance.PlaySoundEffect("UI/shiny_3", 1, 0.5f);
                        PlayCurtainSound();
                        PlayAnimation("8wedding veil1L_1_73", false, () =>
                        {
                            PlayWalkSound();
                            StopWalkSound(3f);
                            PlayCurtainSound(3f);
                            PlayAnimation("8wedding veil1L_2", false, () =>
                            {
                                // The outfit is recorded only after the second part, so the next
                                // WalkIn plays the large-garment exit; isInRoom stays true here,
                                // so a further pick in this room skips the walk-in.
                                preClothType = ClothTypeEnum.ClothLarge;
                                ShowBottomUI(SizeUI);
                            });
                        });
                    });
                    break;
                default:
                    WalkIn(() => {
                        BeltTouch.touchEnable = true;
                        LevelPageManager.Instance.uiController.ShowHandClickTip(BeltTouch.transform.position);
                    });
                    break;
            }
        }


        /// <summary>
        /// Mirrors the large garment: S plays the two-part sequence and reopens SizeUI, while any
        /// other size (M, since L is hidden) arms the bow touch and hint, and OnBowTouch then opens
        /// BowPopup.
        /// </summary>
        void OnClothSmallSizeClick(string size)
        {
            switch (size)
            {
                    
                case "S":
                    WalkIn(() => {
                        BlingParticle.Play();
                        changeClohPath.DORestart(false);
                        PlayClothSound();
                        AudioManager.Instance.PlaySoundEffect("Vo/74", 1,3.4f);
                        PlayWalkSound(2f);
                        StopWalkSound(4.9f);
                        PlayCurtainSound();
                        PlayAnimation("10wedding veilS3_1_74", false, () =>
                        {
                            PlayWalkSound(1.5f);
                            StopWalkSound(4.7f);
                            PlayCurtainSound(4.7f);
                            PlayAnimation("10wedding veilS3_2", false, () =>
                            {
                                preClothType = ClothTypeEnum.ClothSmall;
                                ShowBottomUI(SizeUI);
                            });
                        });
                    });
                    break;
                default:
                    WalkIn(()=> {
                        BowTouch.touchEnable = true;
                        LevelPageManager.Instance.uiController.ShowHandClickTip(BowTouch.transform.position);
                    });
                    break;
            }
        }
        /// <summary>
        /// Walks in, plays the first part with walk sound from 2 s to 6.3 s, then restarts the
        /// second path, records clothNormal, clears isInRoom so the next try-on walks in again,
        /// fires a burst, shows the evaluation and loops the standby.
        /// </summary>
        void OnClothNormalSizeClick()
        {

            WalkIn(()=> {
                PlayWalkSound(2f);
                StopWalkSound(6.3f);
                BlingParticle.Play();
                changeClohPath.DORestart(false);
                PlayClothSound();
                PlayCurtainSound();
                PlayAnimation("9wedding veil2_1", false, () =>
                {
                    changeClohPath2.DORestart(false);
                    PlayClothSound();
                    preClothType = ClothTypeEnum.clothNormal;
                    isInRoom = false;
                    LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.position, true);
                    ShowEvaluate();
                    PlayAnimation("9wedding veil2_2standby", true);
                });
            });
        }
        #endregion
        void WalkIn(Action callBack)
        {
            // Already in the room: the callback runs at once, in the same call, with no animation
            // or sound.
            if (isInRoom)
            {
                callBack();
            }
            else
            {
                string animStr = string.Empty;
                // The walk animation and its sound timings follow the last finished outfit;
                // clothNormal falls to the default branch. Example: after a large outfit the next
                // walk-in plays "8wedding veil11_7", stops the walk sound at 5 s and plays the
                // curtain at 5.1 s.
                switch (preClothType)
                {

                    case ClothTypeEnum.Shoe:
                        animStr = "7walk";
                        PlayWalkSound();
                        StopWalkSound(5.8f);
                        PlayCurtainSound(5.8f);
                        break;
                    case ClothTypeEnum.ClothLarge:
                        animStr = "8wedding veil11_7";
                        PlayWalkSound();
                        StopWalkSound(5f);
                        PlayCurtainSound(5.1f);
                        break;
                    case ClothTypeEnum.ClothSmall:
                        animStr = "10wedding veil3_7";
                        PlayWalkSound();
                        StopWalkSound(5f);
                        PlayCurtainSound(5f);
                        break;
                    default:
                        animStr = "9wedding veil2_5";
                        PlayWalkSound();
                        StopWalkSound(5.2f);
                        PlayCurtainSound(5.7f);
                        break;
                }
                // The first walk-in always plays "7walk"; the sound timings picked by the switch
                // above are kept.
                if (isFirstWear)
                {
                    animStr = "7walk";
                    isFirstWear = false;
                }

                // isInRoom becomes true only when the walk animation finishes, so later size picks
                // in the same room skip straight to their callback.
                PlayAnimation(animStr, false, () =>
                {
                    isInRoom = true;
                    callBack();
                });
            }
        }
        #region Evaluate

        /// <summary>
        /// Hides the evaluation and picks the reaction from curClothType and the answer; Shoe and
        /// clothNormal share the default branch. When the reaction finishes, BottomUI returns and
        /// FinishBtn grows to full size.
        /// </summary>
        public void OnClickEvaluate(bool sat)
        {
            HideEvaluate();
            string animStr = string.Empty;
            switch (curClothType)
            {
                case ClothTypeEnum.ClothSmall:
                    if (sat)
                    {
                        animStr = "10wedding veil3_5happy";
                    }
                    else
                    {
                        animStr = "10wedding veil3_6sad";
                    }
                    break;
                case ClothTypeEnum.ClothLarge:
                    if (sat)
                    {
                        animStr = "8wedding veil1_5happy";
                    }
                    else
                    {
                        animStr = "8wedding veil1_6sad";
                    }
                    break;
                default:
                    if (sat)
                    {
                        animStr = "9wedding veil2_3happy";
                    }
                    else
                    {
                        animStr = "9wedding veil2_4sad";
                    }
                    break;
            }
            if (sat)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/71", 1);
            }
            else
            {
                AudioManager.Instance.PlaySoundEffect("Vo/72", 1);
            }
            PlayAnimation(animStr, false, () =>
            {
                ShowBottomUI(BottomUI);
                FinishBtn.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            });
        }

        /// <summary>
        /// isFinishCloth is set first so walk and curtain sounds still waiting on a delay do not
        /// start; then all panels are hidden, the named sounds and walk music are stopped, both
        /// path particle systems stop, and the end sequence begins.
        /// </summary>
        public void GameFinishClick()
        {
            isFinishCloth = true;
            FinishBtn.gameObject.SetActive(false);
            BottomUI.gameObject.SetActive(false);
            SizeUI.gameObject.SetActive(false);
            Evaluate.gameObject.SetActive(false);
            AudioManager.Instance.StopSoundEffect("curtains");
            AudioManager.Instance.StopSoundEffect("Vo/70");
            AudioManager.Instance.StopSoundEffect("Vo/71");
            AudioManager.Instance.StopSoundEffect("Vo/72");
            AudioManager.Instance.StopSoundEffect("Vo/73");
            AudioManager.Instance.StopSoundEffect("Vo/74");
            AudioManager.Instance.StopSoundEffect("scared");
            AudioManager.Instance.StopMusicByPath("walk");
            changeClohPath.GetComponent<ParticleSystem>().Stop();
            changeClohPath2.GetComponent<ParticleSystem>().Stop();
            OnAllToolsDone();
        }

        /// <summary>
        /// The 0.01 s tween after a 0.3 s delay makes the evaluation panel appear almost at once.
        /// </summary>
        void ShowEvaluate()
        {
            Evaluate.DOScale(Vector3.one, 0.01f).SetEase(Ease.OutBack).SetDelay(0.3f);

        }

        void HideEvaluate()
        {
            Evaluate.DOScale(Vector3.zero, 0.01f).SetEase(Ease.InBack).SetDelay(0.3f);
        }
        #endregion

        #region UI
        /// <summary>
        /// Slides the panel to y 270 over 0.5 s and turns off its Mask only when the slide
        /// completes; all its toggles are switched off at once so no earlier choice shows as
        /// selected.
        /// </summary>
        void ShowBottomUI(RectTransform ui)
        {
            if (ui == null)
                return;
            ui.DOAnchorPosY(270, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                ui.Find("Mask").gameObject.SetActive(false);
            });
            var toggles = ui.GetComponentsInChildren<Toggle>();
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i].isOn = false;
            }
        }

        /// <summary>
        /// Turns the Mask on before the panel slides down to y -20, the reverse of ShowBottomUI.
        /// </summary>
        void HideBottomUI(RectTransform ui)
        {
            if (ui == null)
                return;
            ui.Find("Mask").gameObject.SetActive(true);
            ui.DOAnchorPosY(-20, 0.5f).SetEase(Ease.InBack);
        }

        /// <summary>
        /// Large hides the child named S and Small hides L; every other child in SizeGroup is
        /// activated, so a size hidden for an earlier garment comes back.
        /// </summary>
        void InitSizeUI(ClothTypeEnum type)
        {
            string hiddenSize = "S";
            switch (type)
            {
                case ClothTypeEnum.ClothLarge:
                hiddenSize = "S";
                    break;
                case ClothTypeEnum.ClothSmall:
                    hiddenSize = "L";
                    break;
                default:
                    hiddenSize = string.Empty;
                    break;
            }

            foreach (Transform item in SizeGroup)
            {
                if (item.name.Equals(hiddenSize))
                {
                    item.gameObject.SetActive(false);
                }
                else
                {
                    item.gameObject.SetActive(true);
                }
            }
        }
        #endregion

        #region Belt and Bow
        /// <summary>
        /// Opens the belt popup at the belt, disables the touch so it cannot reopen, and hides the
        /// click hint; BeltFinish(false) arms it again.
        /// </summary>
        void OnBeltTouch()
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<BeltPopup>("BeltPopup", BeltTouch.transform);
            BeltTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
        }

        /// <summary>
        /// Same as the belt: opens the bow popup, disables the touch and hides the hint until
        /// BowFinish(false) arms it again.
        /// </summary>
        void OnBowTouch()
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<BowPopup>("BowPopup", BowTouch.transform);
            BowTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
        }


        #endregion

        /// <summary>
        /// Only a true result reacts, with a burst at bg and the evaluation panel; false does
        /// nothing.
        /// </summary>
        public void ShoeFinish(bool isFinish)
        {
            if (isFinish)
            {
                LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.position, true);
                ShowEvaluate();
            }
        }

        /// <summary>
        /// True plays the belt sequence, records ClothLarge, clears isInRoom, loops the standby and
        /// shows the evaluation; false arms the belt touch and its hint again for another try.
        /// </summary>
        public void BeltFinish(bool isFinish)
        {
            if (isFinish)
            {
                PlayWalkSound(2f);
                StopWalkSound(6.3f);
                BlingParticle.Play();
                changeClohPath.DORestart(false);
                AudioManager.Instance.PlaySoundEffect("UI/shiny_3", 1, 0.5f);
                PlayCurtainSound();
                PlayAnimation("8wedding veil11_3", false, () =>
                {
                    changeClohPath2.DORestart(false);
                    PlayClothSound();
                    preClothType = ClothTypeEnum.ClothLarge;
                    isInRoom = false;
                    PlayAnimation("8wedding veil11_4standby", true);
                    ShowEvaluate();
                });
            }
            else
            {
                BeltTouch.touchEnable = true;
                LevelPageManager.Instance.uiController.ShowHandClickTip(BeltTouch.transform.position);
            }
        }

        /// <summary>
        /// Starts the looping walk music after the delay unless the level has finished; each try-on
        /// pairs it with StopWalkSound from the same moment, e.g. 2 s and 6.3 s give 4.3 s of
        /// walking sound.
        /// </summary>
        void PlayWalkSound(float delay=0)
        {
            StartCoroutine(DelayCallBack(delay, () => {
                if (!isFinishCloth)
                {
                    AudioManager.Instance.PlayMusic("walk", 1, true);
                }
            }));
        }

        /// <summary>
        /// Plays the curtain sound after the delay, skipped if the level has finished by then.
        /// </summary>
        void PlayCurtainSound(float delay=0)
        {
            StartCoroutine(DelayCallBack(delay, () => {
                if (!isFinishCloth)
                {
                    AudioManager.Instance.PlaySoundEffect("curtains", 1);
                }
            }));
        }

        /// <summary>
        /// Stops the walk music after the delay, with no isFinishCloth check.
        /// </summary>
        void StopWalkSound(float delay =0)
        {
            StartCoroutine(DelayCallBack(delay, () => {
                AudioManager.Instance.StopMusicByPath("walk");
            }));
        }

        /// <summary>
        /// Like BeltFinish but for the small garment: the burst plays at once, walk sound runs from
        /// 3.1 s to 6.3 s, and ClothSmall is recorded when the first animation ends.
        /// </summary>
        public void BowFinish(bool isFinish)
        {
            if (isFinish)
            {
                LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.position, true);
                PlayWalkSound(3.1f);
                StopWalkSound(6.3f);
                BlingParticle.Play();
                changeClohPath.DORestart(false);
                AudioManager.Instance.PlaySoundEffect("UI/shiny_3", 1, 0.5f);
                PlayCurtainSound();
                PlayAnimation("10wedding veil3_3", false, () =>
                {
                    changeClohPath2.DORestart(false);
                    PlayClothSound();
                    preClothType = ClothTypeEnum.ClothSmall;
                    isInRoom = false;
                    PlayAnimation("10wedding veil3_4standby",true);
                    ShowEvaluate();
                });
            }
            else
            {
                BowTouch.touchEnable = true;
                LevelPageManager.Instance.uiController.ShowHandClickTip(BowTouch.transform.position);
            }
        }

        /// <summary>
        /// Reached from GameFinishClick or the A key; the end sequence runs as a coroutine because
        /// it waits between steps.
        /// </summary>
        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());
        }
        /// <summary>
        /// 播放结果动画
        /// </summary>
        IEnumerator StartFinishStory()
        {
            // Hides the hint and shrinks FinishBtn, waits 1 s, readies finishStory and hides the
            // bars and book button, then waits 0.7 s more, so the story starts 1.7 s after this
            // call; OnGameDone is attached after StartStory is called.
            LevelPageManager.Instance.uiController.HideHandClickTip();
            FinishBtn.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
            yield return new WaitForSeconds(1);
            finishStory.transform.localScale = Vector3.one;
            finishStory.enabled = true;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn(null, 0);
            yield return new WaitForSeconds(0.7f);
            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
        }

        /// <summary>
        /// Defers entirely to the base class.
        /// </summary>
        protected override void OnGameDone()
        {
            base.OnGameDone();
        }

    }
}

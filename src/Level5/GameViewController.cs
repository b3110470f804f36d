/*
 * Runs the Level5 play view as five tool steps, and each step ends in SetToolDone. The carpet and
 * style choices come from second bars. The gate, flower and cake steps come from popups that call
 * back here through OnGateDone, FlowerFinish and CakeFinish. The opening story changes the music
 * as it plays. OnAllToolsDone hides the bars, waits, and then plays the finish story, with music
 * and particles tied to its nodes, before OnGameDone. The zoom methods tween the container and the
 * background together.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;

namespace Level5 {
    public class GameViewController : BaseGameViewController
    {
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        public Transform Mask;
        public Bone2D.Slot carpetSlot;
        public ParticleSystem FlowerParticle;
        public Bone2D.Armature gateArm;
        public ParticleSystem PointParticle;
        public ParticleSystem boomParticle1;
        public ParticleSystem boomParticle2;
        public ParticleSystem stypleParticle;
        /// <summary>
        /// Both slots get the same display index in OnChangeStyle, and only the children of index 1
        /// are shaken.
        /// </summary>
        public Bone2D.Slot[] styleSlots=new Bone2D.Slot[2];
        private void Awake()
        {

        }

        protected override void Start()
        {
            base.Start();
        }


        /// <summary>
        /// Keyboard shortcuts: A runs the all-done path directly, Q plays the start story and W
        /// plays the finish story.
        /// </summary>
        void Update()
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
        /// The story starts before its handlers are added. Node "79" changes the background music
        /// partway through, and when the story ends callBack runs first, followed by the story2
        /// music.
        /// </summary>
        public void ShowStory(System.Action callBack)
        {
           
                startStory.StartStory();
                startStory.OnStoryEnd += () => {
                    callBack();
                    PlayBgMusicGently("BGM/BGM_LV5game_story2");
                };
                startStory.OnPlayAnimationCallBack += (gameobj, node) => {
                    if (node.Equals("79")) {
                        PlayBgMusicGently("BGM/LV5_bgm_bad");
                    }
                };
           
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }
         
        public void ZoomInBody()
        {
            
            // Scales the container to 1.5 and moves it to a fixed offset in 0.4 s with OutBack.
            // The background is left alone, and ZoomOut restores the container.
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutBack);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutBack);


        }
        /// <summary>
        /// The callback fires when the container's 2 s move completes. Meanwhile the background
        /// scales to 1.2 and moves up while the container moves down (0.5 against -0.5).
        /// </summary>
        public void ZoomInHead(System.Action callback=null)
        {

            float time = 2;
            var ease = Ease.OutCirc;
            container.DOScale(1.3f, time).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f,-0.5f,0), time).SetEase(ease).OnComplete(() => {
                if (callback != null)
                {
                    callback();
                }
            });


            bg.DOScale(1.2f, time).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), time).SetEase(ease);
             
        }
        /// <summary>
        /// Returns the container and background to scale 1 and the origin over 1.2 s, which undoes
        /// either zoom. The callback follows the container move.
        /// </summary>
        public void ZoomOut(System.Action callback = null)
        {

            float time = 1.2f;
            var ease = Ease.OutCirc;
            container.DOScale(1f, time).SetEase(ease);
            container.DOLocalMove(Vector3.zero, time).SetEase(ease).OnComplete(() => {
                if (callback != null)
                {
                    callback();
                }
            });


            bg.DOScale(1, time).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, time).SetEase(ease);

        }

        #region step1
        public void OnTool1CarpetHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
        }
        public void OnTool1CarpetClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondBar(0);
        }
        public void OnChangeCarpet(GameObject go)
        {
            // The picked item's sibling index becomes the carpet slot's display index, so the bar
            // items must be in the same order as the slot's displays.
            var index = DisplayGameObjects.GetIndexInParent(go);
            carpetSlot.displayIndex = index;
            Mask.Find("DragParticle").gameObject.SetActive(false);
            // Killing the running tween and resetting the mask to y = -4 restarts the sweep when
            // another carpet is picked mid-sweep. The particle object is switched off and on again
            // to restart it.
            Mask.DOKill();
            Mask.localPosition = new Vector3(0, -4,0);
            Mask.Find("DragParticle").gameObject.SetActive(true);
            // The mask sweeps from y = -4 to 4 in 1 s, and the big particle plays at the
            // background when the sweep ends.
            Mask.DOLocalMoveY(4, 1).OnComplete(() => {
                LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.position,true);
            });
            LevelPageManager.Instance.PlayRandomSoundImmediately();
        }
        public void OnCarpetConfirmed()
        {
        
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.position,true);
            SetToolDone("CarpetTool", true);
        }
        #endregion

        #region step2
        public void OnTool2GateHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

            // Dragging is turned back on each time the tool's drag tween ends.
            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                tool.drager.BackPosition();
                // After the drop, the gate armature fades to white over 0.3 s before the step is
                // marked done.
                CommonToolLogicManager.Instance.HandleArmatureAlphaChange(gateArm, Color.white, 0.3f, null);
                LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(currentTarget.position, true);
                SetToolDone("GateTool", true);
            });
        }
        public void OnTool2GateClick(CollisionTriggerTool tool)
        {
            // The gate tool first opens this jigsaw popup, and OnGateDone later switches the same
            // tool to touch handling.
            LevelPageManager.Instance.uiController.ShowSecondPopup<JigsawSecondPopController>("GatePopup",tool.transform);
        }

        public void OnGateDone()
        {
            // The jigsaw popup calls this when it is done. Turning clickTool off and touchEnable
            // on moves the gate tool from click to touch handling, and its tip appears after 0.6
            // s.
            var uitool = allToolsDic["GateTool"].GetComponent<UIToolCompleteCheck>();
            uitool.clickTool = false;
            uitool.touchEnable = true;
            StartCoroutine(DelayCallBack(0.6f, () =>
            {
                ShowToolTip(allToolsDic["GateTool"].GetComponent<CollisionTriggerTool>());
            }));
        }
        #endregion


        #region step3
        

        public void OnTool3StyleHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                tool.drager.BackPosition();
                // After the drop the tool goes back and style bar 1 opens. The step completes only
                // in OnStyleConfirmed.
                LevelPageManager.Instance.uiController.ShowSecondBar(1);
            });
        }
     
        public void OnChangeStyle(GameObject go)
        {
            var index = DisplayGameObjects.GetIndexInParent(go);
            for (int i = 0; i < styleSlots.Length; i++)
            {
                styleSlots[i].displayIndex = index;
            }
            foreach (Transform iter in styleSlots[1].transform)
            {
                // Scale is reset to one before each shake, so every pick starts its shake from
                // unit scale.
                iter.localScale = Vector3.one;
                Shake(iter);
            }
            
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            // Stop followed by Play restarts the particle even while it is still playing.
            stypleParticle.Stop();
            stypleParticle.Play();
        }
        public void OnStyleConfirmed()
        {
            // Dragging is turned back on for the style tool before it is marked done.
            allToolsDic["StyleTool"].GetComponent<CollisionTriggerTool>().SetDragEnable(true);
            SetToolDone("StyleTool", touchEnable: true, delay: 0);
            AudioManager.Instance.PlaySoundEffect("Vo/80");
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.position, true);

        }
        #endregion

        #region step4
        public void OnTool4FlowerHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
        }

        public void OnTool4FlowerClick(CollisionTriggerTool tool)
        {

            LevelPageManager.Instance.uiController.ShowSecondPopup<FlowerPopup>("FlowerPopup",tool.transform);
        }

        public void FlowerFinish(bool isFinish)
        {
            // FlowerPopup.OnClose calls this method. A false flag leaves the flower step undone,
            // with no effects.
            if (isFinish)
            {
                FlowerParticle.Play();
                SetToolDone("FlowerTool", true);
                LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.position, true);
            }
        }
        #endregion

        #region step5
        public void OnTool5CakeHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

        }
        public void OnTool5CakeClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<FoodPopup>("FoodPopup",tool.transform);
        }
        public void CakeFinish(bool isFinish)
        {
            if (isFinish)
            {
                SetToolDone("CakeTool", touchEnable: true, delay: 0);
                AudioManager.Instance.PlaySoundEffect("Vo/81");
            }
        }
        #endregion
        protected override void OnAllToolsDone()
        {
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.transform.position,true);
            StartCoroutine(StartFinishStory());
        }
        IEnumerator StartFinishStory()
        {
            // The bars and book button hide first. After 0.7 s the finish story is enabled, set to
            // unit scale and started, and OnGameDone runs when it ends.
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn(null,0);
            yield return new WaitForSeconds(0.7f);
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
            finishStory.OnPlayAnimationCallBack += (gameobj, node) =>
            {
                // Node "84" starts the wedding music and all three particles. Node "86" changes
                // the music and stops the two boom particles, while PointParticle keeps playing.
                if (node.Equals("84"))
                {
                    PlayBgMusicGently("BGM/BGM_wedding");
                    PointParticle.Play();
                    boomParticle1.Play();
                    boomParticle2.Play();
                }
                if (node.Equals("86"))
                {
                    PlayBgMusicGently("BGM/LV5_bgm_bad");
                    boomParticle1.Stop();
                    boomParticle2.Stop();
                }
            };
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }
    
    }
}

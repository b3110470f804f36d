/*
 * Drives the second level's main scene: it plays the opening story, then lets the player open five
 * tool popups (swab, herb, grind, mix, pill), each through a Click handler, with a matching Finish
 * method that marks that tool's icon done only when the popup ended finished. When all tools are
 * done it hides the UI bars and the play area and runs the closing story, which ends in
 * OnGameDone. Story node callbacks keyed by string trigger particles and music changes, and the
 * zoom methods tween the shared container and bg transforms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using System;

namespace Level2
{
    public class GameViewController : BaseGameViewController
    {

        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        public ParticleSystem particle;
        public ParticleSystem flash;
        public ParticleSystem pillFlash;

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        void Awake()
        {
           
        }

        /// <summary>
        /// Starts the opening story and hooks its events. The handlers are attached right after
        /// StartStory, and LevelStartStory only begins its animation through a 0.2 s DelayCall.
        /// When the story ends, callBack runs, and 2 s later the hand tip points at SwabTool.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                callBack();
                StartCoroutine(DelayCallBack(2,()=> {
                    LevelPageManager.Instance.uiController.ShowHandClickTip(allToolsDic["SwabTool"].transform.position);
                }));
                PlayBgMusicGently("BGM/BGM_LV2game_story");

            };

            // Node 24 starts the flash, node 25 stops it 5 s later and also plays particle, and
            // node 29 switches the background music.
            startStory.OnPlayAnimationCallBack +=(GameObject gameobj, string node)=>
            {
                if (node.Equals("24"))
                {
                    flash.Play();
                }
                if (node.Equals("25"))
                {
                    StartCoroutine(DelayCallBack(5, () =>
                    {
                        flash.Stop();                        
                    }));
                }
                if (node.Equals("29"))
                {
                    PlayBgMusicGently("BGM/bgm_getting_herbs");
                }
                if (node.Equals("25"))
                {
                    particle.Play();
                }
            };

        }

        protected override void Start()
        {
 
            base.Start();
        }

        /// <summary>
        /// Keyboard shortcuts: A jumps straight to the all-tools-done sequence, Q replays the
        /// opening story and W plays the closing story.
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

        public void StartGame(){
        }


        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }




        /// <summary>
        /// Tweens the container over 0.4 s to 1.5x scale and a fixed local offset; bg is left as
        /// is.
        /// </summary>
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Zooms container to 1.3x and bg to 1.2x over 2 s with matching offsets. Both tweens share
        /// the same duration and ease, so callback fires from the container move only.
        /// </summary>
        public void ZoomInHead( Action callback = null)
        {
            float zoomTime = 2f;
            Ease zoomEase = Ease.OutQuad;
            container.DOScale(1.3f, zoomTime).SetEase(zoomEase);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), zoomTime).SetEase(zoomEase).OnComplete(
                ()=> {
                    if (callback != null)
                    {
                        callback();
                    }
                });

            bg.DOScale(1.2f, zoomTime).SetEase(zoomEase);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), zoomTime).SetEase(zoomEase);
        }

        /// <summary>
        /// Returns container and bg to scale 1 at the local origin over 1.2 s, undoing either zoom;
        /// callback runs when the container move completes.
        /// </summary>
        public void ZoomOut(Action callback = null)
        {
            float zoomTime = 1.2f;
            Ease zoomEase = Ease.OutQuad;

            container.DOScale(1f, zoomTime).SetEase(zoomEase);
            container.DOLocalMove(Vector3.zero, zoomTime).SetEase(zoomEase).OnComplete(
                () => {
                    if (callback != null)
                    {
                        callback();
                    }
                });

            bg.DOScale(1f, zoomTime).SetEase(zoomEase);
            bg.DOLocalMove(Vector3.zero, zoomTime).SetEase(zoomEase);
        }


     
 
        void ShowMainArmature(Action callback)
        {
        }



        //第一个道具被点到,在拿起前
        public void OnTool1SwabHover(CollisionTriggerTool tool)
        {
            // Hides the Arrow child of the touched collider; Find returns null when there is no
            // such child, so each Swab, Herb, Grind, Mix and Pill target needs one.
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            arrow.gameObject.SetActive(false);
        }



        public void OnTool1SwabClick(CollisionTriggerTool tool)
        {
            // Hides the hand tip from ShowStory before opening the swab popup anchored at the
            // tool.
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.ShowSecondPopup<MadicineController>("MadicinePopup", tool.transform);
        }

        //第一个道具完成
        public void MadicineFinish(bool isFinish)
        {
            if (isFinish)
            {
                //将图标变为完成的状态
                SetToolDone("SwabTool", true, true);
            }

        }
        public void OnTool2HerbHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            arrow.gameObject.SetActive(false);
        }

        public void OnTool2HerbClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<MagicController>("MagicPopup",tool.transform);
        }
        //第二个道具完成
        public void MagicFinish(bool isFinish)
        {
            if (isFinish)
            {
                //将图标变为完成的状态
                SetToolDone("HerbTool", true, true);
            }

        }

        public void OnTool3GrindHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            arrow.gameObject.SetActive(false);
        }

        //第三个道具被点到
        public void OnTool3GrindClick(CollisionTriggerTool tool)
        {
            // GrindController.OnClose calls GrindFinish on this controller with its finished flag.
            LevelPageManager.Instance.uiController.ShowSecondPopup<GrindController>("GrindPopup", tool.transform);
        }


        //第三个道具完成
        public void GrindFinish(bool isFinish)
        {
            // A popup closed before completion passes false, so GrindTool stays undone.
            if (isFinish)
            {
                //将图标变为完成的状态
                SetToolDone("GrindTool", true, true);
            }
        }

        public void OnTool4MixHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            arrow.gameObject.SetActive(false);
        }




        //第四个道具被点到
        public void OnTool4MixClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<MixController>("MixPopup", tool.transform);
        }
        //第四个道具完成
        public void MixFinish(bool isFinish)
        {
            if (isFinish)
            {
                //将图标变为完成的状态
                SetToolDone("MixTool", true, true);
            }

        }

        public void OnTool5PillHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            arrow.gameObject.SetActive(false);
        }

        //第五个道具被点到
        public void OnTool5PillClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<PillController>("PillPopup", tool.transform);
        }
        //第五个道具完成
        public void PillFinish(bool isFinish)
        {
            if (isFinish)
            {
                //将图标变为完成的状态
                SetToolDone("PillTool", true, true);
            }

        }
        /// <summary>
        /// Also reached by the A key in Update; the finish sequence runs as a coroutine so it can
        /// pause between steps.
        /// </summary>
        protected override void OnAllToolsDone()
        {

            StartCoroutine(StartFinishStory());
        }
        IEnumerator StartFinishStory()
        {
           
            
            // Waits 1 s, hides the first bar and the book button, then waits 0.7 s more, so the
            // closing story starts 1.7 s after OnAllToolsDone.
            yield return new WaitForSeconds(1f);
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn();
            yield return new WaitForSeconds(0.7f);
            // Scaling container to zero hides the play area without deactivating it, while
            // finishStory is enabled and given full scale to appear in its place.
            container.transform.localScale = Vector3.zero;
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            // OnGameDone runs when the closing story ends; node 37 plays pillFlash for 2.8 s, and
            // node 43 switches the music.
            finishStory.OnStoryEnd += OnGameDone;
            finishStory.OnPlayAnimationCallBack += (GameObject gameobj, string node) => {
                if (node.Equals("37"))
                {
                    pillFlash.Play();
                    StartCoroutine(DelayCallBack(2.8f, () =>
                    {
                        pillFlash.Stop();
                    }));
                }
                if (node.Equals("43"))
                {
                    PlayBgMusicGently("BGM/bgm_43_44");
                }
            };
		}

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }
    }
}

/*
 * Sets up the Level4 page. Awake publishes the instance and finds the UI and view controllers, and
 * once loading is removed the game starts, behind a scene lock for any level except Level1.
 * Starting shows a block layer, activates the view and preloads it. When the preload reports back,
 * the block is removed, the opening story plays and the UI is shown after it.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Level4
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;
        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;
        protected override void Awake()
        {
            base.Awake();
            // ShoePopup reads this instance when it starts, so it is set as early as Awake.
            Instance = this;
            uiController=baseGameUIController.GetComponent<GameUIController>();
            gameViewController= baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {

        }
        protected override int GetLevelIndex()
        {
            string curNameSpace = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + curNameSpace);
            // Only the last character of the namespace is parsed, so Level4 gives 4.
            int levelIndex = int.Parse(curNameSpace.Substring(curNameSpace.Length - 1, 1));
            return levelIndex;
        }
        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            string curNameSpace = "Level" + currentLevelIndex;
            // Only Level1 starts at once; any other level runs StartGame from the scene-lock
            // callback.
            if (curNameSpace == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(curNameSpace, () =>
                {
                    StartGame();
                });
            }
        }

        public void StartGame( )
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // The handler is subscribed before StartPreLoad, so it is in place when the preload
            // finishes.
            gameViewController.OnPreloaded += ()=> {
                BlockLayer.Remove(0f);
                gameViewController.ShowStory(() =>
                {
                    // The UI coroutine runs on uiController and shows the UI after a 0.5 s delay,
                    // once the story has ended.
                    uiController.StartCoroutine(uiController.ShowUI(0.5f));
                });
            };
            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }
    }
}

/*
 * Sets up the Level5 page. Awake publishes the instance and pulls the UI and view controllers off
 * the base references. After the loading screen is removed, the game starts through a scene lock
 * unless the level is Level1. StartGame blocks input, activates the view and preloads it. When the
 * preload finishes, it removes the block, plays the opening story and then shows the UI.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Level5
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
            // FlowerPopup and FoodPopup reach the view controller through this instance.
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
            // Only the final character of the namespace is parsed, so Level5 gives 5.
            int levelIndex = int.Parse(curNameSpace.Substring(curNameSpace.Length - 1, 1));
            return levelIndex;
        }
        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            string curNameSpace = "Level" + currentLevelIndex;
            // Level1 goes straight to StartGame; every other level waits for the scene-lock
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
            // The handler is attached before StartPreLoad, so the preload completion can reach it.
            gameViewController.OnPreloaded += ()=> {
                BlockLayer.Remove(0f);
                gameViewController.ShowStory(() =>
                {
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

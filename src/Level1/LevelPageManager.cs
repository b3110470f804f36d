/*
 * Level-one page manager that, after the base Awake, stores itself in the static Instance and
 * takes the concrete UI and view controllers from the base ones. When the loading screen is
 * removed it starts the game at once: a block layer covers the screen while the view preloads,
 * then the UI is shown after half a second. The level index comes from the class's namespace.
 */
using UnityEngine;

namespace Level1
{
    /// <summary>
    /// Level-one page manager. Level one has no stories, so the UI shows as soon as the view has
    /// preloaded.
    /// </summary>
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;
        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {
        }

        protected override int GetLevelIndex()
        {
            // For namespace "Level1", the last character "1" is parsed, giving 1; only one final
            // digit is read.
            string currentLevelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            int currentLevelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));
            return currentLevelIndex;
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            // Level1 is never locked.
            StartGame();
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // Subscribed before StartPreLoad runs, so a preload that finishes during that call
            // still removes the block layer and shows the UI.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                uiController.StartCoroutine(uiController.ShowUI(0.5f));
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

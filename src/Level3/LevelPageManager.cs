/*
 * Sets up the level scene: on Awake it publishes itself as Instance and fetches the UI and view
 * controllers from the base references. Once loading is removed, level 1 starts at once and every
 * other level first passes through the scene lock. Starting shows a block layer, activates the
 * view and starts preloading. When preloading reports back, the block layer is removed, the story
 * plays, and the UI is shown afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace Level3
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;
        [Space]
        public GameUIController uiController;

        public GameViewController gameViewController;


		#region setup --------------------------------------

        protected override void Awake()
        {
            base.Awake ();

            // Set after base.Awake, so code called from base.Awake cannot see this instance
            // through Instance yet.
            Instance = this;

            // Both lookups rely on the base class having filled baseGameUIController and
            // baseGameViewController by this point.
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {

        }

        #endregion


        #region game states ----------------------------------

        protected override int GetLevelIndex()
        {
            string levelName = MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log ("currentLevelName: " + levelName);           
            // Takes only the last character of the namespace, so "Level3" gives 3; a two-digit
            // level name would yield only its final digit.
            int index = int.Parse (levelName.Substring (levelName.Length - 1, 1));
            return index;
        }

        
        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved ();

            // Rebuilds the name from the index, so level 3 gives "Level3" and goes through
            // ShowSceneLock.
            string levelName = "Level"+currentLevelIndex;
            if(levelName == "Level1")
            {
                StartGame();
            }else
            {
                ShowSceneLock(levelName, () => {
                    StartGame();
                });
            }         
        }


        public void StartGame()
        {
            //show block layer
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);

            //preload after view loaded 
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0f);
                gameViewController.ShowStory (() => {
                    // Started on uiController so the coroutine runs on that object, half a second
                    // being passed to ShowUI.
                    uiController.StartCoroutine(uiController.ShowUI(0.5f));

                });
            };
            gameViewController.StartPreLoad();

        }


        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras ();

        }


        protected override void OnUnlockLevels ()
        {
            uiController.UnlockLevels ();
        }
        #endregion
    }    
}

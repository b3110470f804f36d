/*
 * Manages the second level's page. It publishes itself through the static Instance, which popups
 * and views use to reach the typed UI and view controllers, and it derives its level number from
 * its namespace. Once loading is removed it starts the game, behind a scene lock for any level but
 * Level1. StartGame shows a block layer and preloads the view, then plays the opening story and
 * shows the UI.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Level2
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
            Instance = this;
            // Typed views of the base controller references; popups read gameViewController
            // through Instance in their Start.
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();

        }


        protected override void Init()
        {
        }



        protected override int GetLevelIndex()
        {
            string currentLevelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            // Takes the last character of the namespace, so "Level2" gives 2.
            int currentLevelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1,1 ));
            return currentLevelIndex;
        }


        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            string curSceneName = "Level" + currentLevelIndex;
            if (curSceneName == "Level1")
                StartGame();
            else
                ShowSceneLock(curSceneName, () =>
                {
                    StartGame();
                });
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // Subscribed before StartPreLoad so the handler is in place when preloading completes.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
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

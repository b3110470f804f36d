/*
 * Plays the opening story of the level on top of LevelStoryBase. StartStory runs the base setup
 * and then, after a 0.2 s delay, goes through StartAnimation and ShowArmature to start the base
 * dialogue coroutine. Data reading, interaction, role animation and skipping are handed to the
 * base unchanged. When the story finishes, the story object destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

namespace Level3
{
    public class LevelStartStory : LevelStoryBase
    {

        protected override void Awake()
        {
            base.Awake();


        }

        protected override void Start()
        {
            base.Start();
        }

        public override void StartStory()
        {
            base.StartStory();
            // The 0.2 s delay lets the base StartStory work take effect before the dialogue
            // begins.
            StartCoroutine(DelayCall(0.2f, StartAnimation));

        }
        #region [Read Data]

        protected override void ReadData()
        {
            base.ReadData();

        }

        #endregion

        #region [Player Control]

        protected override void OnInteraction(SpriteTouch touch)
        {
            base.OnInteraction(touch);

        }

        #endregion

        #region [Story]
        private void StartAnimation()
        {
            ShowArmature();
        }


        private void ShowArmature()
        {
            StartCoroutine(StartDialogue());
        }

        protected override IEnumerator StartDialogue()
        {
            // Returns the base enumerator itself, so StartCoroutine in ShowArmature drives the
            // base dialogue directly.
            return base.StartDialogue();
        }

        protected override void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
        {
            base.CheckRoleAnimation(data);
        }

        public override void Skip()
        {
            base.Skip();
        }

        public override void SkipAll()
        {
            base.SkipAll();
        }

        protected override void OnStoryFinish()
        {
            base.OnStoryFinish();

            // Runs after base.OnStoryFinish, so the base finish handling completes before the
            // object is removed.
            Destroy(gameObject);
        }

        #endregion
    }
}

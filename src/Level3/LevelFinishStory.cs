/*
 * Closing story for the level, run by the game controller when every tool is done. Each override
 * defers to LevelStoryBase, except that StartStory waits 0.2 s after the base start before the
 * dialogue begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Bone2D;
namespace Level3
{
    public class LevelFinishStory : LevelStoryBase
    {

        protected override void Start()
        {
            base.Start();
        }

        public override void StartStory()
        {
            base.StartStory();
            // Runs StartAnimation after the 0.2 s delay, once the base start has run.
            StartCoroutine(DelayCall(0.2f, StartAnimation));
        }

        protected override void ReadData()
        {
            base.ReadData();
        }

        protected override void OnInteraction(SpriteTouch touch)
        {
            base.OnInteraction(touch);
        }

        private void StartAnimation()
        {
            ShowArmature();
        }

        /// <summary>
        /// Starts the dialogue coroutine, which keeps the base behaviour.
        /// </summary>
        private void ShowArmature()
        {
            StartCoroutine(StartDialogue());
        }

        protected override IEnumerator StartDialogue()
        {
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

        }
    }

}

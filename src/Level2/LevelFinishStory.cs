/*
 * Plays the closing story of the second level. StartStory defers the animation by 0.2 s, then
 * StartAnimation and ShowArmature run the base StartDialogue coroutine, and every other override
 * only forwards to LevelStoryBase. Unlike the opening story, it keeps its game object after
 * finishing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Bone2D;

namespace Level2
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
            // GameViewController attaches OnStoryEnd and the node handlers right after StartStory
            // returns, ahead of this delayed start.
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

        void StartAnimation()
        {

            ShowArmature();
        }

        void ShowArmature()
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

/*
 * Drives the Level5 closing story on LevelStoryBase. Start poses the main skeleton on clip "82"
 * and freezes it with a time scale of 0. StartStory waits 0.2 s and then runs the base dialogue
 * through StartAnimation and ShowArmature. All other overrides defer to the base.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

namespace Level5 {
    public class LevelFinishStory : LevelStoryBase
    {
        protected override void Start()
        {
            base.Start();
            // Without a skeleton, the pose setup is skipped; base.Start has already run by this
            // point.
            if (mainSkAnimation == null)
            {
                return;
            }

            mainSkAnimation.state.SetAnimation(0, "82", false);
            // A time scale of 0 keeps clip 82 at its starting pose instead of letting it play.
            mainSkAnimation.timeScale = 0;
        }
        public override void StartStory()
        {
            base.StartStory();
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

/*
 * Drives a level's opening story on LevelStoryBase. StartStory waits 0.2 s and then runs the base
 * dialogue coroutine through StartAnimation and ShowArmature. The other overrides defer to the
 * base class, except OnStoryFinish, which destroys the story object after the base finish.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

namespace Level4 {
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
            // Runs after base.OnStoryFinish, so the base finish work happens on a live object. The
            // story cannot start again once this object is destroyed.
            Destroy(this.gameObject);
        }
    }
}

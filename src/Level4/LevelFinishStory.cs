/*
 * Drives a level's closing story on LevelStoryBase. StartStory waits 0.2 s and then runs the base
 * dialogue coroutine through StartAnimation and ShowArmature. Every other override passes straight
 * to the base class, and unlike the start story this object is kept when the story finishes.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
namespace  Level4{
public class LevelFinishStory : LevelStoryBase
{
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
    }
}
}

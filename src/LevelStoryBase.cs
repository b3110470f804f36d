/*
 * Plays a scripted dialogue from a CSV asset parsed into timeline entries. Each entry names a
 * role, a side, an animation, sounds and an optional interaction object. Each StartDialogue call
 * takes the front entry and plays the matching armature or Spine animation, hiding non-matching
 * ones by zero scale. It also schedules the entry's sound effects and plays its voice with
 * subtitle text. The next click (Skip), a click on an interaction object, or StartNextDialogue
 * advances the dialogue. When no entries are left, the story finishes, hides the skip button and
 * raises OnStoryEnd. _datas and _direction are parallel queues consumed together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelStoryBase : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the most recently awakened instance.
    /// </summary>
    public static LevelStoryBase Instance;
    public BottomText bottomText;
    public Dictionary<string, Sprite> headIconSprites = new Dictionary<string, Sprite>();

    public TextAsset dialogueCsv;
    /// <summary>
    /// Entry count at load time; unlike _datas, it does not shrink as entries play.
    /// </summary>
    protected int _totalDialogueCount;

    protected List<SoundTimeLinePlayer.TimeLineData> _datas;
    /// <summary>
    /// One side per entry in _datas, removed from the front in step with it.
    /// </summary>
    protected List<DD> _direction = new List<DD>();
    /// <summary>
    /// Interaction name to scene object, filled only for objects ReadData found.
    /// </summary>
    protected Dictionary<string, GameObject> _interactionGo = new Dictionary<string, GameObject>();

    public event Action OnStoryEnd;

    [HideInInspector] public Bone2D.Armature mainArmature;
    [HideInInspector] public Spine.Unity.SkeletonAnimation mainSkAnimation;
    [HideInInspector] public List<Bone2D.Armature> _armatures = new List<Bone2D.Armature>();
    [HideInInspector] public List<Spine.Unity.SkeletonAnimation> _skAnimations = new List<Spine.Unity.SkeletonAnimation>();

    /// <summary>
    /// Original local scale per armature or Spine object name, captured before the first zeroing so
    /// that a selected object can be restored. Objects with the same name share one entry.
    /// </summary>
    private Dictionary<string, Vector3> _armaturesScale = new Dictionary<string, Vector3>();

    public event Action<GameObject, string> OnPlayAnimationCallBack;

    /// <summary>
    /// Once true, sound-effect callbacks that fire late stop their clip instead of playing it.
    /// </summary>
    bool finish = false;

    protected virtual void Awake()
    {
        Instance = this;
        // GetComponentInChildren returns the first active match, checking this object before its
        // children.
        mainArmature = transform.GetComponentInChildren<Bone2D.Armature>();
        _armatures = transform.GetComponentsInChildren<Bone2D.Armature>().ToList();
        mainSkAnimation = transform.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        _skAnimations = transform.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>().ToList();
    }

    // Use this for initialization
    protected virtual void Start()
    {
        ReadData();
        // Each next click advances one entry; OnStoryFinish unsubscribes this.
        bottomText.OnNextClick += Skip;
    }

    public virtual void StartStory()
    {
        gameObject.SetActive(true);
        finish = false;
    }

    protected virtual void ReadData()
    {
        _datas = SoundTimeLinePlayer.Instance.ReadVoiceData(dialogueCsv.ToString()).ToList();
        _totalDialogueCount = _datas.Count;

        foreach (var item in _datas)
        {
            string role = item.role;
            // Each distinct non-empty role loads its head icon once; CheckRoleAnimation later
            // reads this dictionary by role.
            if (role != string.Empty && !headIconSprites.ContainsKey(role))
            {
                Sprite sprite = SpriteLoader.LoadSprite(role);
                headIconSprites.Add(role, sprite);
            }

            // None or empty maps to NONE, which StartDialogue treats like RIGHT, since only LEFT
            // gives false.
            if (item.direction == "None" || item.direction == string.Empty)
            {
                _direction.Add(DD.NONE);
            }
            else if (item.direction == "Left")
            {
                _direction.Add(DD.LEFT);
            }
            else if (item.direction == "Right")
            {
                _direction.Add(DD.RIGHT);
            }
            else
            {
                Debug.LogError("无效的方向名字! " + item.direction);
            }
        }

        foreach (var item in _datas)
        {
            if (item.interaction != string.Empty)
            {
                // GameObject.Find returns only active objects.
                GameObject go = GameObject.Find(item.interaction);
                if (go == null)
                {
                    Debug.LogError("缺少交互对象: " + item.interaction);
                    Debug.LogError("已经创建好，编辑器状态下复制保存即可！ ");
                    // The placeholder gets a trigger collider and a SpriteTouch on layer mask 1,
                    // but it is not added to _interactionGo and gets no click listener.
                    GameObject interactionGo = new GameObject();
                    interactionGo.transform.SetParent(transform);
                    interactionGo.name = item.interaction;
                    interactionGo.transform.localScale = Vector3.one;
                    CircleCollider2D col = interactionGo.AddComponent<CircleCollider2D>();
                    col.isTrigger = true;
                    SpriteTouch touch = interactionGo.AddComponent<SpriteTouch>();
                    touch.layerMask = 1;
                }
                else
                {
                    // Found objects stay hidden at unit scale until CheckRoleAnimation reveals
                    // them. Dictionary.Add throws if two entries name the same interaction.
                    _interactionGo.Add(item.interaction, go);
                    go.SetActive(false);
                    go.transform.localScale = Vector3.one;
                    SpriteTouch touch = go.GetComponent<SpriteTouch>();
                    if (touch)
                    {
                        touch.onClick.AddListener(() =>
                        {
                            OnInteraction(touch);
                        });
                    }
                }
            }
        }

        Debug.Log("Data Readed!");
    }

    /// <summary>
    /// Removes the listener and hides the object so the click counts once, then plays the next
    /// entry.
    /// </summary>
    protected virtual void OnInteraction(SpriteTouch touch)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button");
        touch.onClick.RemoveAllListeners();
        touch.gameObject.SetActive(false);
        GamePageManager.gamePageInstance.baseGameUIController.HideHandClickTip();
        StartCoroutine(StartDialogue());
    }

    public void StartNextDialogue()
    {
        StartCoroutine(StartDialogue());
    }

    protected virtual IEnumerator StartDialogue()
    {
        // With no entries left, SkipAll ends the story.
        if (_datas.Count == 0)
        {
            SkipAll();
        }
        yield return new WaitForSeconds(0.1f);
        SoundTimeLinePlayer.TimeLineData data = _datas[0];
        _datas.RemoveAt(0);
        // dir is false only for LEFT.
        bool dir = _direction[0] == DD.LEFT ? false : true;
        _direction.RemoveAt(0);

        CheckRoleAnimation(data);
        // Each sound effect fires after its own delay; if the story has finished by then, the clip
        // is stopped instead.
        foreach (var ef in data.soundEffects)
        {
            StartCoroutine(DelayCall(ef.delay, () =>
            {
                if (!finish)
                {
                    AudioManager.Instance.PlaySoundEffect(ef.path);
                }
                else
                {
                    AudioManager.Instance.StopSoundEffect(ef.path);
                }
            }));
        }

        float time = 0;
        if (data.filePath != string.Empty)
        {
            // An entry with audio but no text passes its delay to the play call and leaves time at
            // 0. An entry with text waits the delay here, then uses the returned duration.
            if (data.text == string.Empty)
            {
                AudioHelper.Instance.PlaySoundEffect(data.filePath, 1, data.delay);
            }
            else
            {
                if (data.delay > 0)
                {
                    yield return new WaitForSeconds(data.delay);
                }
                time = AudioHelper.Instance.PlaySoundEffectWithText(data.filePath, data.text, dir, () =>
                {
                    // When the voice ends, an entry without interaction shows the next button;
                    // other entries hide the text so that the interaction click advances.
                    if (data.interaction == string.Empty)
                    {
                        bottomText.ShowNext();
                    }
                    else
                    {
                        bottomText.HideText();
                    }
                });

            }

        }

        // Example: a 3-second line ends this coroutine after 3.5 s; nothing advances automatically
        // here.
        yield return new WaitForSeconds(time + 0.5f);
    }

    /// <summary>
    /// Shows and plays the armature or Spine object whose animation list contains data.animation,
    /// restoring its saved scale. When the animation ends, it plays endAnimation and reveals the
    /// interaction object with a hand tip.
    /// </summary>
    protected virtual void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
    {
        foreach (Bone2D.Armature arm in _armatures)
        {
            // Each animation name checked before a match zeroes the scale, so an object without
            // the animation is hidden by scale, not deactivated.
            foreach (string anim in arm.anims)
            {
                if (!_armaturesScale.ContainsKey(arm.name))
                {
                    _armaturesScale.Add(arm.name, arm.transform.localScale);
                }
                if (anim == data.animation)
                {
                    arm.gameObject.SetActive(true);
                    // A saved zero scale, captured while the object was hidden, becomes 1.01 so
                    // that a selected object never stays invisible.
                    if (_armaturesScale[arm.name].Equals(Vector3.zero))
                    {
                        _armaturesScale[arm.name] = Vector3.one * 1.01f;
                    }
                    arm.transform.localScale = _armaturesScale[arm.name];
                    if (OnPlayAnimationCallBack != null)
                    {
                        OnPlayAnimationCallBack(arm.gameObject, anim);
                    }
                    arm.PlayAnimation(data.animation, () =>
                    {
                        if (data.endAnimation != string.Empty)
                        {
                            arm.PlayAnimation(data.endAnimation);
                        }
                        if (data.interaction != string.Empty)
                        {
                            GameObject go = _interactionGo[data.interaction];
                            if (!go.activeSelf)
                            {
                                go.SetActive(true);
                                GamePageManager.gamePageInstance.baseGameUIController.ShowHandClickTip(go.transform.position);
                            }
                        }
                    });
                    break;
                }
                else
                {
                    arm.transform.localScale = Vector3.zero;
                }
            }
        }
        foreach (Spine.Unity.SkeletonAnimation skArm in _skAnimations)
        {
            foreach (Spine.Animation anim in skArm.skeleton.Data.animations)
            {
                if (!_armaturesScale.ContainsKey(skArm.name))
                {
                    _armaturesScale.Add(skArm.name, skArm.transform.localScale);
                }
                if (anim.name == data.animation)
                {
                    skArm.gameObject.SetActive(true);

                    skArm.timeScale = 1;
                    if (_armaturesScale[skArm.name].Equals(Vector3.zero))
                    {
                        _armaturesScale[skArm.name] = Vector3.one * 1.01f;
                    }
                    skArm.transform.localScale = _armaturesScale[skArm.name];
                    if (OnPlayAnimationCallBack != null)
                    {
                        OnPlayAnimationCallBack(skArm.gameObject, anim.name);
                    }
                    // Clears all tracks, then plays the animation once on track 0.
                    skArm.AnimationState.ClearTracks();
                    skArm.state.SetAnimation(0, data.animation, false);
                    // The end actions run after anim.duration through DelayCall.
                    StartCoroutine(DelayCall(anim.duration, () =>
                    {
                        if (data.endAnimation != string.Empty)
                        {
                            skArm.state.SetAnimation(0, data.endAnimation, false);
                        }
                        if (data.interaction != string.Empty)
                        {
                            GameObject go = _interactionGo[data.interaction];
                            if (!go.activeSelf)
                            {
                                go.SetActive(true);
                                GamePageManager.gamePageInstance.baseGameUIController.ShowHandClickTip(go.transform.position);
                            }
                        }
                    }));
                    break;
                }
                else
                {
                    skArm.transform.localScale = Vector3.zero;
                }
            }
        }

        string role = data.role;
        if (role != string.Empty)
        {
            // The role's icon must have been loaded in ReadData.
            bottomText.headIcon.sprite = headIconSprites[role];
            bottomText.headIcon.SetNativeSize();
        }
    }

    /// <summary>
    /// Stops all coroutines, including pending sound-effect delays and animation end callbacks,
    /// then plays the next entry or finishes.
    /// </summary>
    public virtual void Skip()
    {
        StopAllCoroutines();
        if (_datas.Count == 0)
        {
            OnStoryFinish();
        }
        else
        {
            StartCoroutine(StartDialogue());
        }
    }

    /// <summary>
    /// Marks the story finished, hides the text, broadcasts EVENT_SKIP_TEXT through Messenger, then
    /// finishes.
    /// </summary>
    public virtual void SkipAll()
    {
        StopAllCoroutines();
        finish = true;
        bottomText.HideText();
        Messenger.DispatchEvent("EVENT_SKIP_TEXT");
        OnStoryFinish();
    }

    protected virtual void OnStoryFinish()
    {
        GamePageManager.gamePageInstance.baseGameUIController.HideHandClickTip();
        // Unsubscribing stops later next clicks from restarting the dialogue.
        bottomText.OnNextClick -= Skip;
        bottomText.HideNext();
        finish = true;

        //隐藏跳过按钮
        GameObject obj = GameObject.Find("SkipBtn");
        // Find only locates the button while it is active.
        if (obj != null)
        {
            obj.SetActive(false);
        }

        if (OnStoryEnd != null)
        {
            OnStoryEnd();
        }
    }

    protected IEnumerator DelayCall(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }

    /// <summary>
    /// NONE is -1, but StartDialogue only tests for LEFT.
    /// </summary>
    protected enum DD
    {
        NONE = -1,
        LEFT = 0,
        RIGHT = 1,
    }
}

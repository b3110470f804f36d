/*
 * Runs a jigsaw popup. On show, each piece under topParts flies to the start slot of the same name
 * under bottomPartsPoints and then becomes draggable. When a piece's trigger tool reports a hit,
 * OnPartHover snaps the piece onto its mask light, counts it, and returns it to topParts. When the
 * count equals the number of start slots, pieces and masks fade out and a ribbon tool appears.
 * Dragging the ribbon onto the gate switches a slot, shakes the gate and starts Complete. Complete
 * closes the popup, then notifies OnFinished and the game view controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class JigsawSecondPopController : BasePopUp
{
    public event System.Action OnFinished;

    [Space]
    public Transform topPartsPoints;
    public Transform topParts;

    public Transform bottomPartsPoints;

    public Transform maskLightContainer;

    public Image part1;
    public Image part2;
    public Image part3;
    public Image part4;
    public Image part5;

    public Image maskLight;
    public Image[] maskLights;

    /// <summary>
    /// Every piece moved in Init, kept so that Sort can restore name order among the pieces still
    /// under topParts.
    /// </summary>
    private List<Transform> m_Childs = new List<Transform>();

    public CollisionTriggerTool RibbonTool;
    public Bone2D.Armature GateArm;

    public string crackSoundName = "UI/puzzle";
    public string placeSoundName = string.Empty;

    public bool finishShowDoneImage = true;

    /// <summary>
    /// Pieces placed so far; OnPartHover compares it with bottomPartsPoints.childCount to detect
    /// completion.
    /// </summary>
    private int m_Count = 0;
    public Text currentText;
    public Text totalText;

    public Image doneImage;

    public UnityEvent jigsawFinishedEvent = new UnityEvent();

    protected override void OnStart()
    {
        base.OnStart();
        // The total shown is the number of start slots, which is also the completion target.
        totalText.text = bottomPartsPoints.childCount.ToString();
        foreach (Transform child in topParts)
        {
            // Dragging stays off until Init's fly-in has finished.
            child.GetComponent<UGUIDrag>().enabled = false;
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        yield return new WaitForSeconds(0.3f);
        AudioManager.Instance.PlaySoundEffect(crackSoundName);
        for (int i = 0; i < topParts.childCount; i++)
        {
            var part = topParts.GetChild(i);
            // Each piece needs a start slot with the same name under bottomPartsPoints.
            var p = bottomPartsPoints.Find(part.name);
            part.DOLocalMove(p.localPosition, 2.0f).SetEase(Ease.InOutQuart);
            part.DOScale(p.localScale, 2.0f);
            part.DOLocalRotate(p.localEulerAngles, 2.0f, RotateMode.FastBeyond360);

            part.GetComponent<UGUIDrag>().enabled = false;

            m_Childs.Add(part);
        }
        // Waits out the 2-second fly-in tweens before dragging is enabled.
        yield return new WaitForSeconds(2.0f);
        for (int i = 0; i < topParts.childCount; i++)
        {
            var part = topParts.GetChild(i);
            part.GetComponent<UGUIDrag>().enabled = true;
        }
        yield return new WaitForSeconds(0.3f);
        if (handUITip)
        {
            // The hand tip moves from the first start slot to the first target point and repeats
            // with no end, because -1 loops.
            handUITip.transform.position = bottomPartsPoints.GetChild(0).position;
            handUITip.gameObject.SetActive(true);
            handUITip.transform.DOMove(topPartsPoints.GetChild(0).position, 2.0f).SetLoops(-1, LoopType.Restart);
        }
    }

    public void OnPartHover(CollisionTriggerTool tool)
    {
        Transform part = tool.transform;
        Transform destination = tool.currentCollider.transform;
        // Timeline: the piece moves to the target in 0.5 s and grows to 1.2 between 0.5 and 0.9 s.
        // From 1.0 s it shrinks back to 1 while adding two turns (720 degrees), and it finishes at
        // 2.5 s.
        part.DOMove(destination.position, 0.5f);
        part.DOScale(Vector3.one * 1.2f, 0.4f).SetDelay(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/Click");
        part.DOScale(Vector3.one, 1.5f).SetDelay(1.0f).SetEase(Ease.InBack);
        part.DOLocalRotate(destination.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1.0f).OnComplete(() =>
        {
            var particle = tool.GetComponentInChildren<ParticleSystem>();
            particle.Stop();
            Sort();

            maskLightContainer.Find(tool.name).GetComponent<Image>().DOColor(Color.white, 0.2f);
            // Parenting under the mask of the same name at zero local position snaps the piece
            // exactly onto it. SetParent keeps world placement by default, so moving it back to
            // topParts keeps that spot.
            part.SetParent(maskLightContainer.Find(tool.name));
            part.localPosition = Vector3.zero;
            part.localScale = Vector3.one;
            part.SetParent(topParts);
            if (!string.Empty.Equals(placeSoundName))
            {
                AudioManager.Instance.PlaySoundEffect(placeSoundName);
            }
            doneParticle.transform.position = part.position;
            doneParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");

            m_Count++;
            currentText.text = m_Count.ToString();
            if (m_Count == bottomPartsPoints.childCount)
            {
                ShowStringTool();
            }
        });
        HideLight();

        // Removing the target collider and the drag component stops the piece from being placed or
        // dragged again while its tweens run.
        Destroy(tool.currentCollider);
        Destroy(tool.drager);
    }

    /// <summary>
    /// Fades out all pieces and mask lights, fades in the gate armature, and scales up the ribbon
    /// before pointing the hand tip from the ribbon to its first collider.
    /// </summary>
    void ShowStringTool()
    {
        foreach (Transform part in topParts)
        {
            part.GetComponent<Image>().DOFade(0, 0.3f);
        }

        foreach (Transform mask in maskLightContainer)
        {
            mask.GetComponent<Image>().DOFade(0, 0.3f);
        }

        CommonToolLogicManager.Instance.HandleArmatureAlphaChange(GateArm, Color.white, 0.3f);

        RibbonTool.transform.DOScale(Vector3.one, 0.3f).OnComplete(() =>
        {
            ShowHandTip(RibbonTool.transform.position, RibbonTool.colliders[0].transform.position);
        });
    }

    /// <summary>
    /// Hides the target's arrow and moves the ribbon to the target. It then sets the gate slot's
    /// displayIndex to 1 and sends the ribbon back. Once the collider is removed, it blocks input,
    /// shakes the gate and starts Complete. Dragging is re-enabled whenever the drag tween ends.
    /// </summary>
    public void OnRibbonHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;

        var arrow = currentTarget.Find("Arrow");
        arrow.gameObject.SetActive(false);

        tool.drager.OnTweenOverAction += obj =>
        {
            tool.SetDragEnable(true);
        };

        AudioManager.Instance.PlaySoundEffect("curtains");
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            currentTarget.GetComponentInParent<Bone2D.Slot>().displayIndex = 1;
            AudioManager.Instance.PlaySoundEffect("drop");
            ShowParticle(currentTarget.position);
            tool.drager.BackPosition();
            tool.RemoveCurrentCollider(() =>
            {
                BlockLayer.Show("BlockLayer2");
                Shake(GateArm.transform, () =>
                {
                    StartCoroutine(Complete());
                }, 10f, 1f);
            }, true);
        });
    }

    /// <summary>
    /// Sorts by name with string.Compare and gives each piece still under topParts its sorted
    /// position as sibling index. Example: with pieces 1, 3 and 2, the sibling indices are 0, 1 and
    /// 2 in name order. A piece not under topParts leaves its index unused.
    /// </summary>
    void Sort()
    {
        m_Childs.Sort((Transform x, Transform y) =>
        {
            return string.Compare(x.name, y.name);
        });
        for (int i = 0; i < m_Childs.Count; i++)
        {
            if (m_Childs[i].parent == topParts)
            {
                m_Childs[i].SetSiblingIndex(i);
            }
        }
    }

    IEnumerator Complete()
    {
        jigsawFinishedEvent.Invoke();
        yield return new WaitForSeconds(1.0f);

        doneParticle.transform.position = doneImage.transform.position;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        yield return new WaitForSeconds(1.5f);

        // The popup name must contain Popup. Example: Jigsaw1Popup yields Jigsaw1, so the view
        // controller receives OnJigsaw1Done.
        string jigsawName = name.Substring(0, name.IndexOf("Popup"));

        BlockLayer.Remove();
        // Registered before Close so that the close event can run it.
        onCloseEvent.AddListener(() =>
        {
            if (OnFinished != null)
            {
                OnFinished();
            }
            GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + jigsawName + "Done", this);
        });
        Close();
    }

    public void ShowLight()
    {
        if (maskLight != null)
        {
            // DOKill stops a running or delayed fade, so a pending hide cannot override this show.
            maskLight.DOKill();
            maskLight.DOFade(1.0f, 0.2f);
        }
        if (maskLights != null)
        {
            foreach (Image image in maskLights)
            {
                image.DOKill();
                image.DOFade(1.0f, 0.2f);
            }
        }
    }

    public void HideLight()
    {
        if (maskLight != null)
        {
            maskLight.DOKill();
            // The 0.4 s delay keeps the lights visible briefly after the call.
            maskLight.DOFade(0.0f, 0.2f).SetDelay(0.4f);
        }

        if (maskLights != null)
        {
            foreach (Image image in maskLights)
            {
                image.DOKill();
                image.DOFade(0.0f, 0.2f).SetDelay(0.4f);
            }
        }
    }
}

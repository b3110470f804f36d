/*
 * Caches the child named Arrow and the attached Collider2D once at Start, and holds integer,
 * float, bool and string values that other scripts can read and set for this target.
 */
using UnityEngine;

public class HandleTarget : MonoBehaviour
{
    [HideInInspector] public GameObject arrow;
    [HideInInspector] public Collider2D col;

    [HideInInspector] public int userInteger;
    [HideInInspector] public float userFloat;
    [HideInInspector] public bool userBool;
    [HideInInspector] public string userData = System.String.Empty;

    // Use this for initialization
    void Start()
    {
        var arrowTransform = transform.Find("Arrow");
        if (arrowTransform)
        {
            arrow = arrowTransform.gameObject;
        }

        col = GetComponent<Collider2D>();
    }
}

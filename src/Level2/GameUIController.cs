/*
 * Level2's game UI controller, adding nothing to the shared base beyond calling its Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Level2
{
    public class GameUIController : BaseGameUIController
    {

        protected override void Awake()
        {
            base.Awake();
        }
 
    }
}

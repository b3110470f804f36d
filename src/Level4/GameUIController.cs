/*
 * Level 4 UI controller that adds nothing to the base behaviour.
 */
using UnityEngine;

namespace Level4
{
    public class GameUIController : BaseGameUIController
    {
        

        protected override void Awake()
        {
            base.Awake();

        }
        

        

    }
}

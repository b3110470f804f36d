/*
 * Level3 UI controller that only runs the shared base UI setup.
 */
using UnityEngine;
using Level2;

namespace Level3
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}

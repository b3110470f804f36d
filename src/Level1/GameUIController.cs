/*
 * A Level1 UI controller that adds nothing to BaseGameUIController, since Awake only forwards to
 * it.
 */
using UnityEngine;

namespace Level1{
	public class GameUIController : BaseGameUIController {
		protected override void Awake ()
		{
			base.Awake ();
		}
	}

}

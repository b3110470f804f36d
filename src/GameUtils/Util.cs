/*
 * Coroutine that waits dt seconds of scaled time, then calls callBack if it is not null; run it
 * with StartCoroutine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameUtils
{
	public static class Util
	{
		public static System.Collections.IEnumerator DelayCall(float dt, Action callBack)
		{
			yield return new WaitForSeconds(dt);

			if(callBack != null)
				callBack();
		}
	}
}

// Stand-in for the Spine Unity runtime (Spine.Unity): the SkeletonAnimation component, fed by whoever builds it.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		public Spine.AnimationState state;
		public Skeleton skeleton;
		public float timeScale = 1f;

		public Spine.AnimationState AnimationState { get { return state; } }

		// Gives the component its skeleton data: a fresh skeleton and animation state (nothing playing).
		public void Initialize(SkeletonData data)
		{
			skeleton = new Skeleton(data);
			state = new Spine.AnimationState(data);
		}

		void Awake()
		{
			if (state == null)
				Initialize(new SkeletonData());
		}

		void Update()
		{
			if (state != null)
				state.Update(Time.deltaTime * timeScale);
		}
	}
}

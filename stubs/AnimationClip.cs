// Stand-in for UnityEngine.AnimationClip (engine): an animation's name and length (no curves are kept).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>Seconds; a blank placeholder clip lasts 0. Settable for the host and tests.</summary>
		public float length { get; set; }

		/// <summary>Poses go unrecorded: nothing is drawn, so sampling a clip only has to succeed.</summary>
		internal void Sample(GameObject go, float time)
		{
		}
	}
}

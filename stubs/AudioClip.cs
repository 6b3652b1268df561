// Stand-in for UnityEngine.AudioClip (engine): a sound's name and length (nothing is heard).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds; a blank placeholder clip lasts 0. Settable for the host and tests.</summary>
		public float length { get; set; }
	}
}

// Stand-in for UnityEngine.TextAsset (engine): a text file loaded by Resources.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset()
		{
		}

		/// <summary>A text asset made in code (as the engine allows from Unity 2017 on), for the host and tests.</summary>
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; internal set; }
	}
}

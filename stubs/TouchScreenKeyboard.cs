// Stand-in for UnityEngine.TouchScreenKeyboard (engine): the device's on-screen keyboard; the host or a test types into the open one and presses Done.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		/// <summary>The keyboard opened last, for the host or a test to type into.</summary>
		public static TouchScreenKeyboard Opened { get; private set; }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }

		public static TouchScreenKeyboard Open(string text)
		{
			Opened = new TouchScreenKeyboard { text = text, active = true };
			return Opened;
		}

		/// <summary>The Done key: the keyboard closes with its text.</summary>
		public void Submit()
		{
			done = true;
			active = false;
		}
	}
}

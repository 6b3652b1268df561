// Stand-in for UnityEngine.SystemLanguage (engine): the device's language (Unity 4 values).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		Dutch = 9,
		English = 10,
		French = 14,
		German = 15,
		Japanese = 22,
		Spanish = 34
	}
}

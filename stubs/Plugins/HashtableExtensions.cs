// Stand-in for the social plug-ins' Hashtable.toJson() extension: hands on to LitJson.
using System.Collections;
using LitJson;

public static class HashtableExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return JsonMapper.ToJson(obj);
	}
}

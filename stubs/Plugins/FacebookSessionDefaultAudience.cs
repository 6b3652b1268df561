// Stand-in for the Facebook plug-in's FacebookSessionDefaultAudience (who sees the app's posts).
public enum FacebookSessionDefaultAudience
{
	Friends
}

// Stand-in for the Amazon GameCircle plug-in's GameCirclePopupLocation (where its pop-ups show).
public enum GameCirclePopupLocation
{
	TOP
}

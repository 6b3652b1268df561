// Stand-in for the Amazon GameCircle plug-in's GameCircleManager: the service events.
using System;

public static class GameCircleManager
{
	public static event Action serviceReadyEvent;
	public static event Action<string> serviceNotReadyEvent;
	public static event Action<string> onSynchronizeFailureEvent;
	public static event Action onNewGameDataEvent;

	internal static void OnServiceReady()
	{
		if (serviceReadyEvent != null)
		{
			serviceReadyEvent();
		}
	}
}

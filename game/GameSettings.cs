using UnityEngine;

/// <summary>
/// The player's settings, applied to each level that is loaded.
/// </summary>
internal static class GameSettings
{
	internal static bool SoundOn = true;
	
	internal static void ApplyToScene()
	{
		AudioListener.volume = SoundOn ? 1.0f : 0.0f;
	}
}

/*
 * Keeps one lazily made music controller whose play, pause and stop calls only log a line, noting
 * when a fade was asked for.
 */
using UnityEngine;

public enum UISound { SELECT_SOUND, CHANGE_SELECTION_SOUND, LOCKED_SOUND }

/// <summary>
/// The music under the menus, kept across scenes.
/// </summary>
public class UIMusicController
{
	private static UIMusicController instance;

	public static UIMusicController GetInstance()
	{
		// Made on the first call and never cleared, so the same controller lasts the whole run.
		if (instance == null)
		{
			instance = new UIMusicController();
		}
		return instance;
	}

	public void PlayUIMusic(bool fade)
	{
		Debug.Log("UI music: play" + (fade ? " (fade)" : ""));
	}

	public void PauseMusic(bool fade)
	{
		Debug.Log("UI music: pause" + (fade ? " (fade)" : ""));
	}

	public void StopAudio(bool fade)
	{
		Debug.Log("UI music: stop" + (fade ? " (fade)" : ""));
	}
}

using UnityEngine;

public enum UnlockKey { Unlock_Car2, Unlock_Car3, Unlock_Car4, Unlock_Car5, Unlock_Car6, Unlock_Car7, Unlock_Track2, Unlock_Track3, Unlock_Track4, Unlock_Track5 }

/// <summary>
/// Which cars and tracks are unlocked, per difficulty, kept in PlayerPrefs: "Unlock_Car2_0" is 1 once Car2
/// is unlocked at difficulty 0. Everything starts locked.
/// </summary>
public class UnlockManager
{
	private static UnlockManager instance;

	public static UnlockManager GetInstance()
	{
		if (instance == null)
		{
			instance = new UnlockManager();
		}
		return instance;
	}

	public bool IsLocked(UnlockKey key, int diffLevel)
	{
		return PlayerPrefs.GetInt(key.ToString() + "_" + diffLevel, 0) != 1;
	}

	public void UnlockItem(UnlockKey key, int diffLevel)
	{
		PlayerPrefs.SetInt(key.ToString() + "_" + diffLevel, 1);
	}
}

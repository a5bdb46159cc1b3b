// Stand-in for the EZ GUI controls (a third-party Unity package): the members the screens use.
using UnityEngine;

/// <summary>
/// What every control shares: it takes the "Hide" message.
/// </summary>
public class EZControl : MonoBehaviour
{
	private bool hidden;

	private void Hide(bool tf)
	{
		hidden = tf;
	}

	public bool IsHidden()
	{
		return hidden;
	}
}

public class UIButton : EZControl
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;

	/// <summary>
	/// The player presses the button: methodToInvoke runs on scriptWithMethodToInvoke, unless the button is
	/// hidden or input is locked.
	/// </summary>
	public void Press()
	{
		if (IsHidden() || UIManager.instance.IsLocked())
		{
			Debug.Log("UIButton " + gameObject.name + ": press ignored");
			return;
		}
		Messages.Send(scriptWithMethodToInvoke, methodToInvoke, null);
	}
}

public class UIStateToggleBtn : EZControl
{
	public bool controlIsEnabled = true;
	public string state = string.Empty;

	public void SetToggleState(string stateName)
	{
		state = stateName;
	}
}

public class SpriteText : EZControl
{
	public string Text = string.Empty;
}

public class UIManager
{
	public static UIManager instance = new UIManager();
	private int inputLocks;

	public bool IsLocked()
	{
		return inputLocks > 0;
	}

	public void LockInput()
	{
		inputLocks++;
	}

	public void UnlockInput()
	{
		Debug.Log("UIManager.UnlockInput");
		if (inputLocks > 0)
		{
			inputLocks--;
		}
	}

	public void ClearInputLock()
	{
		Debug.Log("UIManager.ClearInputLock");
		inputLocks = 0;
	}
}

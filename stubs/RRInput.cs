// Stand-in for the RRInput gamepad plug-in (a device): real handler lists, raised by the example and the tests.
using UnityEngine;

public enum eInputEvent { None, Left, Right, Up, Down, Ok, Cancel, DeviceBack, Touch, Activity, Update }

public delegate void InputEventHandler(ref eInputEvent evt);

public class RRInput : MonoBehaviour
{
	private static RRInput instance;
	private bool activeController;
	private InputEventHandler activity, touch, navigate, ok, update, cancel, deviceBack;

	/// <summary>
	/// The plug-in's object that the game's first scene holds, or null when there is none.
	/// </summary>
	public static RRInput Instance
	{
		get { return instance ? instance : null; }
	}

	public static bool AnyActiveController()
	{
		return instance && instance.activeController;
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void BindListenToActivity(InputEventHandler h) { activity += h; }
	public void UnbindListenToActivity(InputEventHandler h) { activity -= h; }
	public void BindListenToTouch(InputEventHandler h) { touch += h; }
	public void UnbindListenToTouch(InputEventHandler h) { touch -= h; }
	public void BindNavigateEvent(InputEventHandler h) { navigate += h; }
	public void UnbindNavigateEvent(InputEventHandler h) { navigate -= h; }
	public void BindOkEvent(InputEventHandler h) { ok += h; }
	public void UnbindOkEvent(InputEventHandler h) { ok -= h; }
	public void BindUpdateEvent(InputEventHandler h) { update += h; }
	public void UnbindUpdateEvent(InputEventHandler h) { update -= h; }
	public void BindCancelEvent(InputEventHandler h) { cancel += h; }
	public void UnbindCancelEvent(InputEventHandler h) { cancel -= h; }
	public void BindDeviceBackEvent(InputEventHandler h) { deviceBack += h; }
	public void UnbindDeviceBackEvent(InputEventHandler h) { deviceBack -= h; }

	private void Update()
	{
		Raise(update, eInputEvent.Update);
	}

	/// <summary>
	/// A gamepad sends evt (its activity listeners hear of it first), or the screen is touched.
	/// </summary>
	public void Send(eInputEvent evt)
	{
		if (evt == eInputEvent.Touch)
		{
			Raise(touch, evt);
			return;
		}
		activeController = true;
		Raise(activity, eInputEvent.Activity);
		Raise(evt == eInputEvent.Ok ? ok : evt == eInputEvent.Cancel ? cancel : evt == eInputEvent.DeviceBack ? deviceBack : navigate, evt);
	}

	private static void Raise(InputEventHandler handlers, eInputEvent evt)
	{
		if (handlers != null)
		{
			handlers(ref evt);
		}
	}
}

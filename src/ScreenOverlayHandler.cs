/*
 * MonoBehaviour whose OnEnable message Unity calls each time the component becomes enabled.
 */
using UnityEngine;

public class ScreenOverlayHandler : MonoBehaviour {

	void OnEnable()
	{
	}
}

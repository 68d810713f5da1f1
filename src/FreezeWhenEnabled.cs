/*
 * Pauses the game by setting Time.timeScale to zero while this object is enabled, and restores the
 * earlier scale when it is disabled.
 */
using UnityEngine;


public class FreezeWhenEnabled : MonoBehaviour
{
	#region Variables
	private float savedTimeScale;
	#endregion

	#region Events
	void OnEnable()
	{
		savedTimeScale = Time.timeScale;
		Time.timeScale = 0;
	}

	void OnDisable()
	{
		Time.timeScale = savedTimeScale;
	}
	#endregion
}

/*
 * Plays named lists of sprites on this object's SpriteRenderer through a coroutine, with a
 * per-frame delay and a UnityEvent for each frame. OnEnable fills in frame-rate-based delays and
 * starts defaultAnim. SwitchAnimationTo stops whatever is running and starts SpriteChanger for the
 * named list. The two UnityToolbag types shown here have empty bodies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityToolbag
{
    ///	<summary>
    /// With this attribute, we overriding how Unity shows properties in inspector. So this attribute alows 
    /// us to show sorting layers in insector by its name instead of its id.
    ///	</summary>
    public class SortingLayerAttribute : PropertyAttribute { }

    /// <summary>
    /// With this component, we can easily set a GameObject's( Renderer type ) sorting layer from inspector.
    /// </summary>
    [AddComponentMenu("UnityToolbag/Sorting Layer Exposed")]
    public class SortingLayerExposed : MonoBehaviour
    {
    }
}

[System.Serializable]
public class AnimationProperties
{
	public Sprite sprite;
	public float afterDelay;
	public UnityEvent myEvent;
}

[System.Serializable]
public class Animations
{
	public string animName;
	public List<AnimationProperties> spritesAndDelayList;

	[Header("For common delay:")]
	public bool useFpsInsteadDelays;
	/// <summary>
	/// This is used only when useFpsInsteadDelays is set. OnEnable then overwrites every afterDelay
	/// with 1/frameRate.
	/// </summary>
	public int frameRate = 18;
}

public class SpriteAnimator : MonoBehaviour 
{
	public List<Animations> animList;

	/// <summary>
	/// The sign sets the direction and the size scales the delays. Zero pauses on the current
	/// frame.
	/// </summary>
	public float animSpeed = 1;
	public bool loop = true;

	[Header("If you dont provide, needs to be started manually")]
	public string defaultAnim;

	SpriteRenderer spriteRenderer;
	int spriteCount;
	float commonDelay;

	/// <summary>
	/// Each step shows a sprite, waits afterDelay divided by the speed's magnitude, then fires that
	/// frame's event. For example, afterDelay 0.1 at animSpeed 2 waits 0.05 s, and at -2 the frames
	/// play last to first with the same wait. With speed 0 each pass just yields one frame. The
	/// do-while always runs at least once, and it stops when loop is false or the list is empty.
	/// </summary>
	IEnumerator SpriteChanger(int animIndex)
	{
        spriteCount = animList[animIndex].spritesAndDelayList.Count;

        do
        {
            if (Mathf.Approximately(0, animSpeed))
            {
                yield return null;
			}
            else if (animSpeed > 0)
            {
                for (int i = 0; i < spriteCount; i++)
                {
                    spriteRenderer.sprite = animList[animIndex].spritesAndDelayList[i].sprite;

                    // This check comes after the sprite is set, so a speed dropped to 0 leaves
                    // that frame visible. The outer loop then idles if looping.
                    if (Mathf.Approximately(0, animSpeed))
                        break;

                    yield return new WaitForSeconds(animList[animIndex].spritesAndDelayList[i].afterDelay / animSpeed);
                    // The event fires after the wait, at the end of the frame's time, not when the
                    // sprite appears.
                    animList[animIndex].spritesAndDelayList[i].myEvent.Invoke();
                }
            }
            else if (animSpeed < 0)
            {
                for (int i = spriteCount - 1; i >= 0; i--)
                {
                    spriteRenderer.sprite = animList[animIndex].spritesAndDelayList[i].sprite;

                    if (Mathf.Approximately(0, animSpeed))
                        break;

                    yield return new WaitForSeconds(animList[animIndex].spritesAndDelayList[i].afterDelay / -animSpeed);
                    animList[animIndex].spritesAndDelayList[i].myEvent.Invoke();
                }
            }

		}
        while (loop && spriteCount > 0);
	}

	/// <summary>
	/// The renderer is fetched again on every enable, and the delays are recomputed. For example,
	/// frameRate 18 gives 1/18, about 0.056 s per frame.
	/// </summary>
	void OnEnable()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();

		for(int i = 0; i<animList.Count; i++)
		{
			spriteCount = animList[i].spritesAndDelayList.Count;

			if(animList[i].useFpsInsteadDelays)
			{
				commonDelay = 1f / animList[i].frameRate;

				for(int j = 0; j < spriteCount; j++)
					animList[i].spritesAndDelayList[j].afterDelay = commonDelay;
			}
		}

		if(defaultAnim != string.Empty)
		   SwitchAnimationTo(defaultAnim);
    }

    /// <summary>
    /// StopAllCoroutines stops every coroutine on this component, not only the animation. The loop
    /// argument replaces the inspector value each call. If the renderer or the name is not found,
    /// the error is logged after the old animation was already stopped, so nothing plays.
    /// </summary>
    public void SwitchAnimationTo(string triggerName, bool loopAnimation = true)
	{
        StopAllCoroutines();

        loop = loopAnimation;

        int animIndex = GetAnimIndexWithName(triggerName);

        if (spriteRenderer && animIndex != -1)
            StartCoroutine(SpriteChanger(animIndex));
		else
            Logger.LogError("SwitchAnimationTo", "Sprite Renderer or animation is not found (" + gameObject.name + ")");
    }

	/// <summary>
	/// Returns the first list whose name matches, so a later list with the same name is never
	/// reached. Returns -1 when none matches.
	/// </summary>
	int GetAnimIndexWithName(string animationName)
	{
		int animIndex = -1;

		for(int i=0; i<animList.Count; i++)
		{
			if(animList[i].animName == animationName)
			{
				animIndex = i;
				return animIndex;
			}//equal check
		}//for

		return animIndex;
	}//get animation index
}

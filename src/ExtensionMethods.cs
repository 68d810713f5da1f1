using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game scripts.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// Picks with the given seeded randomizer, or with Unity's Random when none is given.
    /// </summary>
    public static T GetRandomItem<T>(this IList<T> list, ImRandom random = null)
    {
        int index = random != null ? random.Range(0, list.Count) : Random.Range(0, list.Count);
        return list[index];
    }

    /// <summary>
    /// Direct children only, in sibling order.
    /// </summary>
    public static Transform[] GetChildren(this Transform transform)
    {
        var children = new Transform[transform.childCount];
        for (int i = 0; i < children.Length; i++)
        {
            children[i] = transform.GetChild(i);
        }

        return children;
    }

    /// <summary>
    /// Adds the direct children to result, emptying it first when clearResult is true.
    /// </summary>
    public static void GetChildren(this Transform transform, List<Transform> result, bool clearResult)
    {
        if (clearResult)
        {
            result.Clear();
        }

        result.AddRange(transform.GetChildren());
    }

    public static Transform GetRandomChild(this Transform transform, ImRandom random)
    {
        return transform.GetChildren().GetRandomItem(random);
    }

    /// <summary>
    /// Components of type T on this object and on all of its children.
    /// </summary>
    public static List<T> GetAllComponents<T>(this Transform transform)
    {
        return new List<T>(transform.GetComponentsInChildren<T>(true));
    }

    public static void DestroyAllChildren(this GameObject gameObject)
    {
        foreach (Transform child in gameObject.transform.GetChildren())
        {
            Object.Destroy(child.gameObject);
        }
    }

    public static void PlayOneShotRandom(this AudioSource audioSource, AudioClip[] audioClips, float volumeScale)
    {
        audioSource.PlayOneShot(audioClips.GetRandomItem(), volumeScale);
    }

    public static bool ContainsLayer(this LayerMask layerMask, int layer)
    {
        return (layerMask & (1 << layer)) != 0;
    }

    /// <summary>
    /// Unlike Mathf.Sign, zero gives 0, so no input means no movement.
    /// </summary>
    public static float Sign(this float value)
    {
        return System.Math.Sign(value);
    }

    public static int SignInt(this int value)
    {
        return System.Math.Sign(value);
    }
}

/*
 * Keeps the first CoroutineManager to wake as the shared instance; later ones never replace it.
 */
using UnityEngine;


public class CoroutineManager : CustomMonoBehaviour
{
    private static CoroutineManager instance;

    public static CoroutineManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
    }
}

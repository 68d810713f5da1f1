/*
 * Boot scene setup. Awake hides the cursor, caps the frame rate at 30 and keeps the screen from
 * sleeping. Start places one random enemy prefab under this object while the intro scene loads
 * asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreenController : CustomMonoBehaviour
{
    [Space]
    public List<GameObject> enemyPrefabList;

    void Awake()
    {
        Cursor.visible = false;
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    IEnumerator Start()
    {
        Instantiate(enemyPrefabList.GetRandomItem(), gameObject.transform);
        AsyncOperation async = SceneManager.LoadSceneAsync(Level.Intro.ToString());
        yield return async;
    }
}

/*
 * Holds inspector-set fire bug and demon eye counts that BackgroundManagerControllerW3 reads when
 * spawning decorations.
 */
using UnityEngine;

public class BackgroundControllerW3 : CustomMonoBehaviour
{
    [Header("Parameters:")]
    [Range(1, 4)]
    public int minFireBugCount = 4;
    [Range(1, 20)]
    public int minDemonEyesCount = 5;
    [Range(1, 20)]
    public int maxDemonEyesCount = 10;
}

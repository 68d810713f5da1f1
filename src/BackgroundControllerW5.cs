/*
 * Holds inspector-set demon eye count bounds that BackgroundManagerControllerW5 reads.
 */
using UnityEngine;


public class BackgroundControllerW5 : CustomMonoBehaviour
{
    [Header("Parameters:")]
    [Range(1, 20)]
    public int minDemonEyesCount = 5;
    [Range(1, 20)]
    public int maxDemonEyesCount = 10;
}

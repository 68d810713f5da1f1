/*
 * Inspector-tuned counts that BackgroundManagerControllerW1 reads from the chosen background to
 * size its torch, lantern, fire and demon-eye spawns.
 */
using UnityEngine;

public class BackgroundControllerW1 : CustomMonoBehaviour
{
    [Header("Parameters:")]
    [Range(1, 4)]
    public int minTorchCount = 2;
    [Range(1, 3)]
    public int minLanternCount = 2;
    [Range(1, 2)]
    public int minTorchFireCount = 1;
    [Range(1, 20)]
    public int minDemonEyesCount = 5;
    [Range(1, 20)]
    public int maxDemonEyesCount = 10;
}

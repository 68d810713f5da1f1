/*
 * Inspector-tuned minimum and maximum counts for a background's torches, demon eyes and liquid
 * flows, each bounded by its Range attribute.
 */
using UnityEngine;

public class BackgroundControllerW2 : CustomMonoBehaviour
{
    [Header("Parameters:")]
    [Range(1, 4)]
    public int minTorchCount = 2;
    [Range(1, 2)]
    public int minTorchW2Count = 2;
    [Range(1, 20)]
    public int minDemonEyesCount = 5;
    [Range(1, 20)]
    public int maxDemonEyesCount = 10;
    [Range(1, 2)]
    public int minLiquidFlowCount = 1;
    [Range(1, 2)]
    public int maxLiquidFlowCount = 1;
}

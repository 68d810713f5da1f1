/*
 * Holds an inspector reference to a tile map object and has no logic.
 */
using UnityEngine;

public class PlatformEffectorAdder : MonoBehaviour
{
    [Space]
    public GameObject tileMap;
}

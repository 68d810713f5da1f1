/*
 * Special power settings: active seconds, cooldown seconds and required soul.
 */
using System;

[Serializable]
public class SpecialPowerProperties
{
    public float duration;
    public float coolDown;
    public float cost;
}

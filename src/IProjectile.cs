/*
 * Contract for projectiles that expose a settable GameObject recorded as their owner.
 */
using UnityEngine;

public interface IProjectile
{
	GameObject Owner
    {
		get;
		set;
	}
}

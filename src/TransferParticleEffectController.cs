/*
 * Moves a particle system's particles into a destination transform, and can be started and stopped
 * repeatedly through SetRunningState. Transfer switches on once the destination comes within 6
 * units and then stays on. Each run ends after duration seconds, which resets the timer and clears
 * the destination. With destroyAutomatically it starts without transfer and deletes itself after
 * 10 seconds, or deletes its parent once no particles are alive.
 */
using System.Collections;
using UnityEngine;

public class TransferParticleEffectController : CustomMonoBehaviour {
    public ParticleSystem ParticleSystem { get; private set; }

    [Space]
    public Transform destinationPoint;
    public Vector2 destinationPointOffset;
    public float duration;
    public bool destroyAutomatically;

    private ParticleSystem.Particle[] particles;

    private float timeEllapsed;

    private bool transferAvailable = true;

    private void Awake() {
        ParticleSystem = GetComponent<ParticleSystem>();
    }

    private void Start() {
        particles = new ParticleSystem.Particle[ParticleSystem.main.maxParticles];

        if (destroyAutomatically) {
            StartCoroutine(DestroyParticleCoroutine());
            transferAvailable = false;
        }
    }

    /// <summary>
    /// Stopping also clears the target and removes live particles at once. Starting only plays, so
    /// the caller must set destinationPoint.
    /// </summary>
    public void SetRunningState(bool state) {
        if (state) {
            ParticleSystem.Play();
        }
        else {
            ParticleSystem.Stop();
            destinationPoint = null;
            ParticleSystem.Clear();
        }
    }

    private void LateUpdate() {
        if (destinationPoint) {
            if (transferAvailable) {
                var destinationPointPositionWithOffset = (Vector2)destinationPoint.position + destinationPointOffset;

                var particlesCount = ParticleSystem.GetParticles(particles);
                for (var i = 0; i < particlesCount; i++) {
                    var distanceToDestination = Vector2.Distance(particles[i].position, destinationPointPositionWithOffset);

                    if (distanceToDestination >= .1f) {
                        particles[i].position = Vector2.MoveTowards(particles[i].position, destinationPointPositionWithOffset, 20f * Time.deltaTime);
                    }
                    else {
                        particles[i].remainingLifetime = 0f;
                    }
                }

                ParticleSystem.SetParticles(particles, particlesCount);
            }

            // The range check comes after the move, so transfer begins on the frame after the
            // target comes within 6 units.
            if ((destinationPoint.position - transform.position).sqrMagnitude < 36f) {
                transferAvailable = true;
            }
        }

        if (transferAvailable && duration > 0f && ParticleSystem.IsAlive()) {
            timeEllapsed += Time.deltaTime;

            if (timeEllapsed >= duration) {
                // Reset so that the next run counts from zero.
                timeEllapsed = 0f;
                ParticleSystem.Stop();
                destinationPoint = null;
            }
        }

        if (destroyAutomatically && !ParticleSystem.IsAlive()) {
            Destroy(gameObject.transform.parent.gameObject);
        }
    }

    private IEnumerator DestroyParticleCoroutine() {
        yield return new WaitForSeconds(10f);
        Destroy(gameObject);
    }
}

/*
 * Soul particles from a dead enemy, which drift toward a destination and are pulled into it. When
 * the player comes within 6 units with souls below the maximum, it adds this soul to the player
 * once and retargets the particles onto the player. After duration seconds of transfer, emission
 * stops. With destroyAutomatically it starts without transfer and deletes itself after 10 seconds,
 * or deletes its parent once no particles are alive.
 */
using System.Collections;
using UnityEngine;

public class TransferDeadParticleEffectController : CustomMonoBehaviour {
    public ParticleSystem ParticleSystem { get; private set; }

    [Space]
    public Transform destinationPoint;
    public Vector2 destinationPointOffset;
    public float duration;
    public float soul;
    public bool destroyAutomatically;

    private ParticleSystem.Particle[] particles;

    private PlayerController playerController;

    private float timeEllapsed;

    private bool transferAvailable = true;

    private void Awake() {
        ParticleSystem = GetComponent<ParticleSystem>();
    }

    private void Start() {
        // The buffer is sized to the maximum particle count, so GetParticles can fill it every
        // frame without allocating.
        particles = new ParticleSystem.Particle[ParticleSystem.main.maxParticles];

        if (destroyAutomatically) {
            StartCoroutine(DestroyParticle());
            transferAvailable = false;
        }
    }

    private void LateUpdate() {
        // playerController is set only here, so the soul is given at most once.
        if (!playerController && GameManager.Instance.PlayerInfo != null && GameManager.Instance.PlayerInfo.PlayerController) {
            var playerInfo = GameManager.Instance.PlayerInfo;
            var playerProperties = playerInfo.PlayerController.CharacterProperties;

            if (playerProperties.Soul != playerProperties.SoulMax) {
                var sqrDistanceToPlayer = (playerInfo.PlayerController.transform.position - transform.position).sqrMagnitude;

                // 36 is a squared distance, so the range is 6 units.
                if (sqrDistanceToPlayer < 36f) {
                    transferAvailable = true;
                    playerController = playerInfo.PlayerController;
                    destinationPoint = playerController.transform;

                    playerController.TransferSouls(soul);
                }
            }
        }

        if (destinationPoint && transferAvailable) {
            var destinationPointPositionWithOffset = (Vector2)destinationPoint.position + destinationPointOffset;

            var particlesCount = ParticleSystem.GetParticles(particles);

            // Each particle moves 20 units per second toward the target plus offset. Within 0.1 of
            // it, the particle's lifetime is zeroed so it vanishes.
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

        // The timer counts only while particles live; reaching duration stops new emission while
        // existing particles keep flying.
        if (transferAvailable && duration > 0 && ParticleSystem.IsAlive()) {
            timeEllapsed += Time.deltaTime;

            if (timeEllapsed >= duration) {
                ParticleSystem.Stop();
            }
        }

        if (destroyAutomatically && !ParticleSystem.IsAlive()) {
            Destroy(gameObject.transform.parent.gameObject);
        }
    }

    private IEnumerator DestroyParticle() {
        yield return new WaitForSeconds(10f);
        Destroy(gameObject);
    }
}

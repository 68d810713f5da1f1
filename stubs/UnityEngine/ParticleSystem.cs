// Stand-in for Unity's UnityEngine.ParticleSystem: it draws nothing, but keeps a plain simulation
// of its state in scaled time: while playing it emits rateOverTime particles per second at its
// position (world simulation space); particles keep their position and die when their lifetime
// runs out. A system that does not loop stops emitting after main.duration (time stays there)
// and stops playing once its last particle is gone. The modules are structs that write through to
// the system, as in Unity. Particle collisions are not simulated: the host reports one with Collide.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, TwoConstants = 3 }

    public class ParticleSystem : Component
    {
        private const float SimulateStep = 0.02f;

        [System.NonSerialized] private readonly List<Particle> particles = new List<Particle>();
        [System.NonSerialized] private readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
        private float duration = 5f;
        private bool looping = true;
        private int maxParticles = 1000;
        private bool playOnAwake = true;
        private MinMaxCurve startLifetime = 5f;
        private bool emissionEnabled = true;
        private MinMaxCurve rateOverTime = 10f;
        [System.NonSerialized] private bool playing, paused;
        [System.NonSerialized] private float emitDebt;

        [field: System.NonSerialized] public float time { get; private set; }
        public bool isPlaying => playing;
        public bool isEmitting => playing && (looping || time < duration);
        public int particleCount => particles.Count;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Starts (time 0) a stopped system; resumes a paused one.</summary>
        public void Play()
        {
            if (!playing && !paused) time = 0f;
            playing = true;
            paused = false;
        }

        /// <summary>Stops emitting; the particles already out live on.</summary>
        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Clear() => particles.Clear();

        public bool IsAlive() => particles.Count > 0 || ((playing || paused) && (looping || time < duration));

        public void Emit(int count)
        {
            for (var i = 0; i < count && particles.Count < maxParticles; i++)
            {
                particles.Add(new Particle { position = transform.position, remainingLifetime = startLifetime.Value });
            }
        }

        /// <summary>Restarts the system, runs it t seconds at once and leaves it paused.</summary>
        public void Simulate(float t)
        {
            particles.Clear();
            time = 0f;
            emitDebt = 0f;
            playing = true;
            for (; t > 0f; t -= SimulateStep) Step(System.Math.Min(t, SimulateStep));
            playing = false;
            paused = true;
        }

        public int GetParticles(Particle[] buffer)
        {
            var count = Mathf.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (var i = 0; i < size; i++) particles.Add(buffer[i]);
        }

        /// <summary>
        /// Host side: the system's particles hit other at the given points. Sends OnParticleCollision
        /// to this object (with other) and to other (with this object), during which
        /// GetCollisionEvents(other, ...) returns the hits.
        /// </summary>
        public void Collide(GameObject other, params Vector3[] intersections)
        {
            var events = new List<ParticleCollisionEvent>();
            foreach (var point in intersections) events.Add(new ParticleCollisionEvent(point));
            collisions[other] = events;
            gameObject.SendMessage("OnParticleCollision", other);
            other.SendMessage("OnParticleCollision", gameObject);
            collisions.Remove(other);
        }

        internal int CollisionEventsWith(GameObject other, List<ParticleCollisionEvent> result)
        {
            result.Clear();
            if (collisions.TryGetValue(other, out var events)) result.AddRange(events);
            return result.Count;
        }

        private void Awake()
        {
            if (playOnAwake) Play();
        }

        private void Update()
        {
            if (!paused) Step(Time.deltaTime);
        }

        private void Step(float dt)
        {
            for (var i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) particles.RemoveAt(i);
                else particles[i] = p;
            }
            if (!playing) return;
            var emitting = isEmitting;
            time += dt;
            if (looping) time %= duration;
            else if (time > duration) time = duration;
            if (emitting && emissionEnabled)
            {
                emitDebt += rateOverTime.Value * dt;
                var count = (int)emitDebt;
                emitDebt -= count;
                Emit(count);
            }
            if (!looping && time >= duration && particles.Count == 0) playing = false;
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        /// <summary>constant and constantMax are one value, as in Unity.</summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) : this()
            {
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }

            internal float Value => mode == ParticleSystemCurveMode.TwoConstants ? Random.Range(constantMin, constantMax) : constantMax;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration { get => system.duration; set => system.duration = value; }
            public bool loop { get => system.looping; set => system.looping = value; }
            public int maxParticles { get => system.maxParticles; set => system.maxParticles = value; }
            public bool playOnAwake { get => system.playOnAwake; set => system.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }
    }

    public struct ParticleCollisionEvent
    {
        internal ParticleCollisionEvent(Vector3 intersection)
        {
            this.intersection = intersection;
        }

        public Vector3 intersection { get; }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
            => ps.CollisionEventsWith(go, collisionEvents);
    }
}

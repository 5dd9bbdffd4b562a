// Stand-in for Unity's ParticleSystem: the Play/Stop state and the emission rate are kept
// so they read back; no particles exist. A system plays only while its object is active.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool playing;
        private MinMaxCurve emissionRate = new MinMaxCurve(10);

        public bool isPlaying => playing && gameObject.activeInHierarchy;

        public void Play(bool withChildren = true) { playing = true; Children(withChildren, p => p.Play(false)); }
        public void Stop(bool withChildren = true) { playing = false; Children(withChildren, p => p.Stop(false)); }

        private void Children(bool withChildren, System.Action<ParticleSystem> act)
        {
            if (!withChildren) return;
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) act(p);
        }

        public EmissionModule emission => new EmissionModule(this);

        /// <summary>A view onto the system's emission rate (setting it changes the system).</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rate { get => system.emissionRate; set => system.emissionRate = value; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}

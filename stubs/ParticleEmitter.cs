// Stand-in for UnityEngine's legacy ParticleEmitter (no particles).
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public void Simulate(float deltaTime) { }
    }
}

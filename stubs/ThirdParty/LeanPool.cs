// Stand-in for Lean.LeanPool (third-party Unity object pool): Spawn instantiates a clone at the given
// place, Despawn destroys it after the delay; nothing is kept for reuse.
using UnityEngine;

namespace Lean
{
    public static class LeanPool
    {
        public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            var clone = Object.Instantiate(prefab);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        public static void Despawn(Component clone, float delay) { Object.Destroy(clone.gameObject, delay); }

        public static void Despawn(GameObject clone, float delay) { Object.Destroy(clone, delay); }
    }
}

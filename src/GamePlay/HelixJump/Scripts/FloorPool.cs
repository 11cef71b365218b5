/*
 * Object pool for clones of one floor prefab, with a new scene object as the parking root. Each
 * clone's recycle event is wired to Return, so a floor puts itself back. Returned floors are
 * parented under the root, and rented floors are moved to the prefab's world pose.
 */
using UniRx.Toolkit;

namespace GamePlay.HelixJump.Scripts
{
    public class FloorPool : ObjectPool<Floor>
    {
        private readonly Floor _origin;
        private UnityEngine.Transform _root;

        public UnityEngine.Transform root => _root;

        public FloorPool(Floor origin)
        {
            // For example, a prefab named Floor01 gets the root "[Floor01 Pool]".
            var name = string.Format("[{0} Pool]", origin.name);
            var go = new UnityEngine.GameObject(name);
            _root = go.transform;
            _origin = origin;
        }

        protected override Floor CreateInstance()
        {

            var instance = UnityEngine.Object.Instantiate(_origin);
            instance.name = string.Format("{0}_clone", _origin.name);
            // Subscribed once, when the instance is created, so each recycle returns it exactly
            // once.
            instance.onRecycleEv += f => Return(f);
            return instance;
        }

        protected override void OnBeforeReturn(Floor instance)
        {
            base.OnBeforeReturn(instance);
            instance.transform.SetParent(_root);
        }

        protected override void OnBeforeRent(Floor instance)
        {
            base.OnBeforeRent(instance);
            // Resets the world pose so a reused floor does not start where it was last placed.
            instance.transform.position = _origin.transform.position;
            instance.transform.rotation = _origin.transform.rotation;
        }
    }
}

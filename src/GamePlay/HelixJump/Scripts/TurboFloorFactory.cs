/*
 * Endless floor source that picks a random prefab on each call and rents a clone from that
 * prefab's pool.
 */
using UnityEngine;
using GameFramework;
namespace GamePlay.HelixJump.Scripts
{
    [CreateAssetMenu(fileName = "TurboFloorFactory", menuName = "HelixJump/TurboFloorFactory")]
    public class TurboFloorFactory : ScriptableObject, IFactory<Floor>
    {
        [SerializeField]
        private Floor[] _floors;

        public Floor Create()
        {
            var index = UnityEngine.Random.Range(0, _floors.Length);
            // The integer Random.Range excludes its upper bound; an empty array throws here.
            // Otherwise it never returns null, so it never signals an end.
            return _floors[index].RentFromPool();
        }
    }

}

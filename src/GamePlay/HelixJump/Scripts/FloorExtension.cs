using System.Collections.Generic;
using UnityEngine;
namespace GamePlay.HelixJump.Scripts
{
    public static class FloorExtension
    {
        /// <summary>
        /// Static, so the pools outlive scenes; a pool whose root went with its scene is replaced.
        /// Prefabs with the same name share one pool.
        /// </summary>
        static Dictionary<string, FloorPool> _floorPoolDic = new Dictionary<string, FloorPool>();

        public static Floor RentFromPool(this Floor floorOrigin)
        {
            FloorPool pool = null;
            if (!_floorPoolDic.TryGetValue(floorOrigin.name, out pool) || pool.root == null)
            {
                pool = new FloorPool(floorOrigin);
                _floorPoolDic[floorOrigin.name] = pool;
            }
            return pool.Rent();
        }
    }
}

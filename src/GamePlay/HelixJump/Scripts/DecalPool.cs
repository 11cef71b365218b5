/*
 * Pools decal sprites cloned from one prefab and hands each one back once it has been out longer
 * than a fixed lifetime. Every rent records the current time in a FIFO queue, so the queue stays
 * ordered from oldest to newest. Update walks the queue from the front and stops at the first
 * decal that is still young enough. The pool is not a MonoBehaviour, so Update only runs when its
 * owner calls it. The three return helpers let callers hand decals back early while keeping the
 * queue matched to what is still rented.
 */
using UniRx;
using UniRx.Toolkit;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GamePlay.HelixJump.Scripts
{
    public class DecalPool : ObjectPool<SpriteRenderer>
    {
        private readonly SpriteRenderer _origin;
        private readonly float _lifeTime;
        /// <summary>
        /// Pairs of (decal, rent time), in rent order; Update depends on this order.
        /// </summary>
        private readonly Queue<Tuple<SpriteRenderer, float>> _decalsRented = new Queue<Tuple<SpriteRenderer, float>>();

        public DecalPool(SpriteRenderer origin, float lifeTime)
        {
            _origin = origin;
            _lifeTime = lifeTime;
        }


        protected override SpriteRenderer CreateInstance()
        {
            return GameObject.Instantiate(_origin);
        }

        protected override void OnBeforeRent(SpriteRenderer instance)
        {
            base.OnBeforeRent(instance);
            // Time.time at rent is the age reference for the lifetime check.
            _decalsRented.Enqueue(Tuple.Create(instance, Time.time));
        }

        public void Update()
        {
            if (_decalsRented.Count == 0)
            {
                return;
            }

            var item = _decalsRented.Peek();
            // Example: with lifetime 3, decals rented at 1.0 and 2.5, and Time.time 4.2, the first
            // is 3.2 old and goes back; the second is 1.7 old, so the loop stops there.
            while (Time.time - item.Item2 > _lifeTime)
            {
                Return(item.Item1);
                _decalsRented.Dequeue();
                if (_decalsRented.Count == 0)
                {
                    break;
                }
                item = _decalsRented.Peek();
            }
        }

        public void ReturnAll()
        {
            foreach (var pair in _decalsRented)
            {
                Return(pair.Item1);
            }
            _decalsRented.Clear();
        }

        /// <summary>
        /// Returns these rented decals and takes them out of the lifetime queue.
        /// </summary>
        public void Return(SpriteRenderer[] decals)
        {
            // Rebuilds the queue without the given decals so they are not returned a second time
            // when their lifetime runs out later.
            var kept = _decalsRented.Where(pair => !decals.Contains(pair.Item1)).ToArray();
            _decalsRented.Clear();
            foreach (var pair in kept)
            {
                _decalsRented.Enqueue(pair);
            }
            foreach (var decal in decals)
            {
                Return(decal);
            }
        }

        public void Return(int num)
        {
            for (int i = 0; i < num; i++)
            {
                // Takes the oldest rentals first; Queue.Dequeue throws if num is larger than the
                // number still rented.
                Return(_decalsRented.Dequeue().Item1);
            }
        }

    }
}

/*
 * A platform built from child pieces that can break apart and later be restored for reuse. Awake
 * saves each direct child's local pose. Breakup detaches the pieces, gives them rigidbodies and
 * impulses, and schedules Recycle. Recycle reattaches the pieces and restores their pose, layer,
 * active state and collider, returns the decals under the floor to Ball.decalPool, and then raises
 * onRecycleEv so the owning pool can take the floor back. Rotator and Mover children follow the
 * floor's enable state.
 */
using System;
using UnityEngine;
using GameFramework;
using GameFoundation.Extension;
using GameFoundation.Components;
using DG.Tweening;

namespace GamePlay.HelixJump.Scripts
{
    public class Floor : MonoBehaviour
    {
        private Rotator[] _rotators;
        private Mover[] _movers;
        /// <summary>
        /// Saved local pose of one direct child, used to put it back after a breakup.
        /// </summary>
        private struct TransformState
        {
            public Transform trans;
            public Vector3 localPos;
            public Quaternion localRotation;

            /// <summary>
            /// Undoes everything Breakup did to a piece: danger cones it hid are reactivated, the
            /// pose is restored, the layer goes back to Obstacle and the first collider found is
            /// re-enabled.
            /// </summary>
            public void Reset()
            {
                if (!trans.gameObject.activeSelf)
                {
                    trans.gameObject.SetActive(true);
                }
                trans.localPosition = localPos;
                trans.localRotation = localRotation;
                trans.gameObject.layer = LayerMask.NameToLayer("Obstacle");
                var collider = trans.GetComponentInChildren<Collider>();
                if (collider != null)
                {
                    collider.enabled = true;
                }
            }
        }

        private TransformState[] _transformStates;

        /// <summary>
        /// FloorPool subscribes Return here, so raising the event puts this floor back into its
        /// pool.
        /// </summary>
        public event Action<Floor> onRecycleEv;

        private void OnEnable()
        {
            SetEnable(true);
        }


        private void Awake()
        {
            _rotators = GetComponentsInChildren<Rotator>();
            _movers = GetComponentsInChildren<Mover>();
            // Only direct children are recorded; deeper objects move with their parent piece.
            _transformStates = new TransformState[transform.childCount];
            for (int i = 0; i < _transformStates.Length; i++)
            {
                var trans = transform.GetChild(i);
                _transformStates[i] = new TransformState
                {
                    trans = trans,
                    localPos = trans.localPosition,
                    localRotation = trans.localRotation
                };
            }
        }

        private void OnDisable()
        {
            SetEnable(false);
        }

        private void SetEnable(bool b)
        {
            // Pausing these stops their looping tweens while the floor is disabled or breaking up.
            Array.ForEach(_rotators, item => item.enabled = b);
            Array.ForEach(_movers, item => item.enabled = b);
        }

        public void Breakup(float horizontalForce, float angularScale, float duration)
        {
            // Called directly to stop the rotators and movers while the GameObject itself stays
            // active.
            OnDisable();
            // Makes each piece a root object so it can fly off on its own; Reset reparents the
            // pieces later.
            transform.DetachChildren();
            foreach (var item in _transformStates)
            {
                item.trans.gameObject.layer = LayerMask.NameToLayer("Default");
                // Danger cones are hidden rather than thrown, and are switched back on in
                // TransformState.Reset.
                if (item.trans.CompareTag("DangerCone"))
                {
                    item.trans.gameObject.SetActive(false);
                    continue;
                }
                var collider = item.trans.GetComponentInChildren<Collider>();
                // The push direction runs from the piece's pivot to the centre of its collider
                // bounds, so each sector flies outward in the direction its geometry lies.
                var center = collider.bounds.center;
                // The collider is turned off so the falling pieces stop colliding.
                collider.enabled = false;
                var dir = Vector3.Normalize(center - item.trans.position);
                var rb = item.trans.gameObject.TryAddComponent<Rigidbody>();
                rb.AddForce(dir * horizontalForce, ForceMode.Impulse);
                rb.useGravity = true;
                // Spin is set along the same outward direction, scaled by angularScale.
                rb.angularVelocity = dir * angularScale;
                rb.interpolation = RigidbodyInterpolation.Extrapolate;
            }
            // After duration seconds the floor rebuilds itself and goes back to its pool.
            Invoke(nameof(Recycle), duration);
        }

        public void Recycle()
        {
            // Cancels a pending Recycle from Breakup, so a floor recycled early is not recycled a
            // second time.
            if (IsInvoking())
            {
                CancelInvoke();
            }
            Reset();
            if (onRecycleEv != null)
            {
                onRecycleEv(this);
            }
        }

        public void ChangeColor(ColorTheme.ColorGroup colorGroup)
        {
            var list = GetComponentsInChildren<MaterialPropertyBlockModifier>();
            foreach (var item in list)
            {
                // SafeSector pieces get the safe colour. Pieces whose own tag or parent's tag
                // contains "Danger" get the danger colour. Every other piece keeps its colour.
                if (item.CompareTag("SafeSector"))
                {
                    item.SetMainColor(colorGroup.safeSector);
                }
                else if (item.tag.Contains("Danger") || item.transform.parent.tag.Contains("Danger"))
                {
                    item.SetMainColor(colorGroup.dangerSector);
                }
            }
        }

        private void ChangeColor(Color color)
        {
            var list = GetComponentsInChildren<MaterialPropertyBlockModifier>();
            foreach (var item in list)
            {
                item.SetMainColor(color);
            }
        }

        public void Breakup(Color color, float horizontalForce, float angularScale, float duration)
        {
            // The whole floor is painted one colour before it breaks apart.
            ChangeColor(color);
            Breakup(horizontalForce, angularScale, duration);
        }

        private void Reset()
        {
            
            foreach (var item in _transformStates)
            {
                // Destroy only takes effect at the end of the frame.
                var rb = item.trans.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    Destroy(rb);
                }
                // The piece is reparented first so the saved local pose is applied relative to
                // this floor again.
                item.trans.SetParent(transform);
                item.Reset();
            }
            // GetComponentsInChildren skips inactive objects by default, so the pieces must be
            // reactivated in the loop above before this call.
            var decalList = GetComponentsInChildren<SpriteRenderer>();
            // Hands back the decals under this floor.
            Ball.decalPool.Return(decalList);
        }

       
    }
}

/*
 * Drives the player ball's physics, effects and sounds. It adds its own downward force each
 * physics step, weakens it on every floor crossing and restores it on each rebound. Collisions
 * leave a paint decal on ordinary surfaces and are then forwarded to onCollisionEnter. Pause and
 * Resume freeze the rigidbody and give its velocity back, Reset makes it dynamic again at rest,
 * and colors set through color reach the mesh, the trail and later decals.
 */
using System;
using GameFoundation.Components;
using GameFramework;
using UnityEngine;

namespace GamePlay.HelixJump.Scripts
{
    [RequireComponent(typeof(Rigidbody))]
    public class Ball : MonoBehaviour
    {
        [SerializeField] private MaterialPropertyBlockModifier _mpbm;
        [SerializeField] private Animator _animator;
        [SerializeField] private GameObject _fallingEffect;
        [SerializeField] private TrailRenderer _trailRenderer;
        [SerializeField] private AudioClip _landingSound;
        [SerializeField] private AudioClip _deathSound;
        [SerializeField] private AudioClip[] _crossFloorSounds;
        [SerializeField] private SpriteRenderer _decal;

        [SerializeField] private float _gravityScale = 2f;
        [SerializeField] private float _reboundForce = 5f;
        [SerializeField] private float _fallingGravityFactor = .6f;
        [SerializeField] private float _decalLifetime = 2f;

        /// <summary>
        /// Index into _crossFloorSounds; it rises with each crossing sound and returns to 0 on
        /// Rebound.
        /// </summary>
        private int _crossFloorSoundsIndex;
        private Rigidbody _rigidbody;
        private Vector3 _savedSpeed;
        private float _lastCollisionEnterTime;
        private Color _color;
        /// <summary>
        /// Shared by every Ball and recreated in each Start.
        /// </summary>
        private static DecalPool _decalPool;
        /// <summary>
        /// Captured once when the class initialises, before Start overwrites Physics.gravity.
        /// </summary>
        private static readonly Vector3 _defaultGravity = Physics.gravity;
        private Vector3 _originGravity;
        /// <summary>
        /// Extra force added on top of Physics.gravity each physics step; OnCrossFloorPos scales
        /// it, and Rebound and Reset restore it.
        /// </summary>
        private Vector3 _gravity;
        private bool _stopAccelerate;

        public Action<Collision> onCollisionEnter { get; set; }

        public AudioClip deathSound => _deathSound;


        public Color color
        {
            set
            {
                // The value is also stored, so Start applies it and decals rented later take it.
                if (_trailRenderer != null)
                {
                    ChangeColor(value);
                }

                _color = value;
            }
        }

        public static DecalPool decalPool => _decalPool;

        private void OnEnable()
        {
            Resume();
        }

        private void Start()
        {
            _rigidbody = GetComponent<Rigidbody>();
            // Changes global Physics.gravity, so every rigidbody in the scene is affected; it is
            // scaled from the engine's default, so a later Start does not multiply it again.
            _originGravity = _defaultGravity * _gravityScale;
            Physics.gravity = _originGravity;
            _gravity = _originGravity;
            _lastCollisionEnterTime = Time.time;
            ChangeColor(_color);
            _decalPool = new DecalPool(_decal, _decalLifetime);
        }

        private void OnDisable()
        {
            Pause();
            _decalPool.ReturnAll();
        }

        private void Update()
        {
            _decalPool.Update();
        }

        private void FixedUpdate()
        {
            // AddForce in its default mode treats _gravity as a continuous force; StopAccelerate
            // leaves only Physics.gravity acting.
            if (!_stopAccelerate)
            {
                _rigidbody.AddForce(_gravity);
            }
        }

        public void Rebound(bool isPowerHit = false)
        {
            _animator.SetTrigger("collide");
            ChangeSpeed(Vector3.zero);
            _gravity = _originGravity;
            StartAccelerate();
            AddReboundForce();
            if (isPowerHit)
            {
                PlayCrossFloorSound();
            }
            else
            {
                ServiceLocator.audioService.Play(_landingSound);
            }

            // Resetting after the sound means a power hit plays the current crossing clip and the
            // next streak starts from the first clip.
            _crossFloorSoundsIndex = 0;
        }

        public void AddReboundForce()
        {
            _rigidbody.AddForce(new Vector3(0, _reboundForce, 0),
                                ForceMode.Impulse);
        }

        public void ChangeSpeed(Vector3 speed)
        {
            _rigidbody.AddForce(speed, ForceMode.VelocityChange);
        }

        private void OnCollisionEnter(Collision other)
        {
            var lastTime = _lastCollisionEnterTime;
            _lastCollisionEnterTime = Time.time;
            // Contacts within 0.05 seconds of the previous one are dropped; the time is stored
            // first, so a steady stream of contacts keeps being dropped.
            if (Time.time - lastTime < .05f)
            {
                return;
            }

            // Decals are left only on surfaces that are neither danger nor destination.
            if (!other.transform.tag.Contains("Danger") &&
                !other.transform.CompareTag("Destination"))
            {
                var decal = _decalPool.Rent();
                decal.color = _color;
                // Parented to the hit object so the decal turns with the floor; it sits 0.01 above
                // the contact point, laid flat by the 90 degree X turn and given a random spin.
                decal.transform.SetParent (other.transform, false);
                decal.transform.position = other.contacts[0].point + new Vector3 (0, 0.01f, 0);
                decal.transform.localRotation =
                        Quaternion.Euler(90, 0, UnityEngine.Random.Range(0, 360));
            }

            onCollisionEnter?.Invoke(other);

            if (!_animator.enabled)
            {
                _animator.enabled = true;
            }
        }

        public void Pause()
        {
            // The velocity saved here is given back as a velocity change by Resume.
            _savedSpeed = _rigidbody.velocity;
            _rigidbody.isKinematic = true;
            _rigidbody.detectCollisions = false;
        }

        public void Resume()
        {
            // On the first activation OnEnable calls this before Start has fetched the rigidbody,
            // and there is nothing to restore yet.
            if (_rigidbody ==  null)
            {
                return;
            }
            _rigidbody.isKinematic = false;
            _rigidbody.detectCollisions = true;
            _rigidbody.AddForce(_savedSpeed, ForceMode.VelocityChange);
        }

        public void Reset()
        {
            _gravity = _originGravity;
            _stopAccelerate = false;
            _rigidbody.isKinematic = false;
            _rigidbody.detectCollisions = true;
            // Cancels whatever velocity the ball still has.
            _rigidbody.AddForce(-_rigidbody.velocity, ForceMode.VelocityChange);
        }

        public void GodMode()
        {
            _fallingEffect.SetActive(true);
        }

        public void NormalMode()
        {
            _fallingEffect.SetActive(false);
        }

        public void StopAccelerate()
        {
            _stopAccelerate = true;
        }

        public void StartAccelerate()
        {
            _stopAccelerate = false;
        }

        private void ChangeColor(Color color)
        {
            _mpbm.SetMainColor(color);
            ChangeTrailColor(color);
        }

        private void ChangeTrailColor(Color color)
        {
            // Keeps the trail material's current alpha and replaces only its color.
            color.a = _trailRenderer.material.GetColor("_TintColor").a;
            _trailRenderer.material.SetColor("_TintColor", color);
        }

        public void OnCrossFloor()
        {
            PlayCrossFloorSound();
        }

        private void PlayCrossFloorSound()
        {
            var clip = _crossFloorSounds[_crossFloorSoundsIndex];
            ServiceLocator.audioService.Play(clip);

            // The index stops at the last clip: with three clips a streak plays 0, 1, 2, 2 and so
            // on.
            if (_crossFloorSoundsIndex < _crossFloorSounds.Length - 1)
            {
                _crossFloorSoundsIndex++;
            }
        }

        public void OnCrossFloorPos()
        {
            // Each crossing weakens the extra force: with the default 0.6, two crossings leave
            // 0.36 of it.
            _gravity *= _fallingGravityFactor;
        }
    }
}

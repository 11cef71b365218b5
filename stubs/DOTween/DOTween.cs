// Stand-in for DOTween (DG.Tweening): transform tweens stepped by the engine stand-in's frames.
// Not DOTween: written from how the game calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, LocalAxisAdd }

    public delegate void TweenCallback();

    public static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        /// <summary>Starts stepping tweens on the engine's frames.</summary>
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
            // All three arguments are ignored here, while DOTween uses them to set recycling, safe
            // mode and log level.
            tweens.Clear();
            Engine.OnFrame -= Update;
            Engine.OnFrame += Update;
        }

        private static void Update()
        {
            tweens.RemoveAll(t => t.target == null || t.killed);
            foreach (var tween in tweens.ToArray()) tween.Step(Time.deltaTime);
        }
    }

    public class Tweener
    {
        internal readonly Transform target;
        internal bool killed;
        private readonly Func<bool, (float distance, Action<float> apply)> _startup;
        private readonly float _durationOrSpeed;
        private bool _relative, _speedBased, _autoKill = true, _playing = true, _started, _complete;
        private Ease _ease = Ease.OutQuad;
        private int _loops = 1;
        private LoopType _loopType;
        private TweenCallback _onComplete;
        private Action<float> _apply;
        private float _length, _elapsed;

        // startup(relative) reads the target's values when the tween starts and gives the distance
        // and how to set the target at a point of the way from 0 to 1.
        internal Tweener(Transform target, float durationOrSpeed, Func<bool, (float, Action<float>)> startup)
        {
            this.target = target;
            _durationOrSpeed = durationOrSpeed;
            _startup = startup;
            DOTween.tweens.Add(this);
        }

        public Tweener SetRelative() { _relative = true; return this; }
        public Tweener SetSpeedBased() { _speedBased = true; return this; }
        public Tweener SetEase(Ease ease) { _ease = ease == Ease.Unset ? Ease.OutQuad : ease; return this; }
        public Tweener SetLoops(int loops, LoopType loopType) { _loops = loops; _loopType = loopType; return this; }
        public Tweener SetAutoKill(bool autoKill) { _autoKill = autoKill; return this; }
        public Tweener OnComplete(TweenCallback action) { _onComplete = action; return this; }
        public Tweener Pause() { _playing = false; return this; }

        internal void Play() { if (!_complete) _playing = true; }

        /// <summary>Starts again from where the target now is.</summary>
        internal void Restart()
        {
            // Restarting clears the start, so the next step reads the target's current values as
            // the new start. DOTween's Restart instead rewinds to the tween's original start
            // values.
            _started = _complete = false;
            _elapsed = 0;
            _playing = true;
        }

        internal void Step(float dt)
        {
            if (!_playing || _complete) return;
            if (!_started)
            {
                _started = true;
                var (distance, apply) = _startup(_relative);
                _apply = apply;
                _length = _speedBased ? distance / _durationOrSpeed : _durationOrSpeed;
            }
            _elapsed += dt;
            if (_length <= 0 || _loops >= 0 && _elapsed >= _length * _loops)
            {
                _apply(_loopType == LoopType.Yoyo && _loops % 2 == 0 ? 0 : 1);
                _complete = true;
                killed = _autoKill;
                _onComplete?.Invoke();
                return;
            }
            var loop = (int)(_elapsed / _length);
            var t = _elapsed / _length - loop;
            if (_loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            _apply(Eased(t));
        }

        private float Eased(float t)
        {
            switch (_ease)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                default: return t;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, relative =>
            {
                var from = target.position;
                var to = relative ? from + endValue : endValue;
                return ((to - from).magnitude, t => target.position = Vector3.Lerp(from, to, t));
            });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, relative =>
            {
                var from = target.localPosition;
                var to = relative ? from + endValue : endValue;
                return ((to - from).magnitude, t => target.localPosition = Vector3.Lerp(from, to, t));
            });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, relative =>
            {
                var from = target.localPosition;
                var to = new Vector3(from.x, relative ? from.y + endValue : endValue, from.z);
                return (Mathf.Abs(to.y - from.y), t => target.localPosition = Vector3.Lerp(from, to, t));
            });

        /// <summary>With LocalAxisAdd the angles are added around the local axes.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            new Tweener(target, duration, relative =>
            {
                var from = target.localRotation;
                // Mode and SetRelative are ignored: the angles are always added about the local
                // axes from the starting rotation, whereas DOTween's Fast mode rotates to the
                // given angles.
                return (endValue.magnitude, t => target.localRotation = from * Quaternion.Euler(endValue * t));
            });

        public static void DOPlay(this Transform target) => ForTarget(target, t => t.Play());
        public static void DOPause(this Transform target) => ForTarget(target, t => t.Pause());
        /// <summary>
        /// includeDelay is ignored; tweens here have no delay.
        /// </summary>
        public static void DORestart(this Transform target, bool includeDelay) => ForTarget(target, t => t.Restart());

        private static void ForTarget(Transform target, Action<Tweener> action)
        {
            foreach (var tween in DOTween.tweens.Where(t => t.target == target && !t.killed).ToArray()) action(tween);
        }
    }
}

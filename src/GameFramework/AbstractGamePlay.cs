/*
 * Base component for a game round. Outside code subscribes to win, fail and score events.
 * Subclasses raise them through the protected Trigger methods and implement pause, play, replay
 * and relive.
 */
using UnityEngine;

namespace GameFramework
{
    public abstract class AbstractGamePlay : MonoBehaviour
    {
        public delegate void ScoreEvent(int score, int comboCnt);

        public event System.Action winEv;
        public event System.Action failEv;
        public event ScoreEvent scoreEv;

        /// <summary>
        /// The event is passed in as a value, so the null check covers the case with no subscribers
        /// and the call then uses that snapshot.
        /// </summary>
        private void TryTriggerEv(System.Action ev)
        {
            if (ev == null)
            {
                return;
            }

            ev.Invoke();
        }

        protected void TriggerWinEv()
        {
            TryTriggerEv(winEv);
        }

        protected void TriggerFailEv()
        {
            TryTriggerEv(failEv);
        }

        protected void TriggerScoreEv(int score, int comboCnt)
        {
            scoreEv?.Invoke(score, comboCnt);
        }

        public abstract void Pause();
        public abstract void Play();
        public abstract void Replay();
        public abstract void Relive();
    }
}

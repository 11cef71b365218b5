/*
 * Scriptable asset that chooses the Y turn of each new floor from its serial number, with optional
 * hooks run when floors are set up and when a round resets.
 */
using UnityEngine;

namespace GamePlay.HelixJump.Scripts
{
    public abstract class AbstractFloorRotator : ScriptableObject
    {
        public abstract Quaternion GetRotation(AbstractBaseGamePlay gamePlay, int serialNum);

        public virtual void Init(AbstractBaseGamePlay gamePlay) { }

        public virtual void Reset() { }
    }
}

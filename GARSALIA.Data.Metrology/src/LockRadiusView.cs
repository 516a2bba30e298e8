/*
 * Serializable holder for a lock radius value and a flag saying whether that radius is set.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable] public class LockRadiusView
    {
        private double lockRadius;
        private bool hasLockRadius;

        public double LockRadius { get { return lockRadius; } set { lockRadius = value; } }

        public bool HasLockRadius { get { return hasLockRadius; } set { hasLockRadius = value; } }
    }
}

/*
 * A lockable door that starts locked, although a saved state read in AddedToGame can still unlock
 * it.
 */
using Microsoft.Xna.Framework;
using PixelEngine;

namespace AdventureLib
{
    public class LockedDoor : LockableDoor
    {
        public LockedDoor()
        {
            Locked = true;
        }
    }
}

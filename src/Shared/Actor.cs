using PixelEngine;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AdventureLib
{
    public enum EActorBehavior
    {
        Custom,
        Wander,
        FindObject,
        FollowAndTalk
    }
}

/*
 * A Door whose transport moves an actor between floor levels by setting only its Y position.
 */
using PixelEngine;
using Microsoft.Xna.Framework;

namespace AdventureLib
{
	public class Stairs : Door
	{

        public float UpperYOffset { get; set; }

		#region Constructor

        public Stairs(string stairsImage) : base(stairsImage)
		{
            ActionString = "Take Stairs";
		}

		#endregion


		#region Methods

        protected override bool Transport(MovingActor entity)
		{
            // Both branches align the actor's bottom with the stairs' bottom. A MidY smaller than
            // the stairs' adds one scaled pixel plus DoorEntityYOffset, and any other MidY adds
            // UpperYOffset.
            if (entity.MidY < MidY)
            {
                entity.Y = Y + (Height - entity.Height) + PixGame.PixelScale + DoorEntityYOffset;
            }
            else
            {
                entity.Y = Y + (Height - entity.Height) + UpperYOffset;
            }

            return true;
		}

		#endregion
	}
}

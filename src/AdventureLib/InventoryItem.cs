/*
 * Defines a pickable item that falls under gravity and can be dropped beside another room object
 * or held by an ItemContainer. Each construction raises a shared static depth offset, so each new
 * item draws at a slightly different depth. Subclasses change behaviour through the virtual
 * properties and through CanPickup, Pickup and Drop. Drop moves the item into the dropper's room
 * and places it near the dropper. It then either sets the item straight on the floor or tosses it
 * with a small velocity.
 */
using PixelEngine;
using Microsoft.Xna.Framework;
using System;

namespace AdventureLib
{
	public class InventoryItem : MovingRoomObject
	{
		#region Fields

        /// <summary>
        /// Shared by all items and never reset, so the n-th item constructed gets depth 0.3 + 0.001
        /// * n.
        /// </summary>
        private static float depthOffset;

        private float baseGravity;

        private bool isInteractable;
        private bool isItemInteractable;
		private bool isNamePlural;
        private bool isDivisible;
		#endregion

		#region Properties

		public virtual bool IsInteractable
        {
            get { return isInteractable; }
            protected set { isInteractable = value; }
        }

        public virtual bool IsItemInteractable
        {
            get { return isItemInteractable; }
            protected set { isItemInteractable = value; }
        }

        public virtual string IndefiniteArticle
        {
            get
            {
                // Chooses by the first letter alone, ignoring case, so "Umbrella" gives "an" and
                // "Hat" gives "a".
                switch (char.ToUpper(Name[0]))
                {
                    case 'A':
                    case 'E':
                    case 'I':
                    case 'O':
                    case 'U':
                        return "an";

                    default:
                        return "a";
                }
            }
        }

        public virtual string DropActionString
        {
            get
            {
                return "Drop " + Name;
            }
        }

        public ItemContainer Container { get; set; }

        public float BaseGravity
        {
            get { return baseGravity; }
            set { baseGravity = value; }
        }

        public string Sound { get; set; }

        public bool IsNamePlural
        {
            get { return isNamePlural; }
            set { isNamePlural = value; }
        }

        public bool IsDivisible
        {
            get { return isDivisible; }
            set { isDivisible = value; }
        }

        #endregion

		#region Constructor

		public InventoryItem(string imageName)
            : this()
        {
            this.Image = PixGame.Instance.GetImage(imageName);
        }

        public InventoryItem() 
		{
			depthOffset += 0.001f;
			Depth = 0.3f + depthOffset;

			Sound = "DefaultItem";
			IsInteractable = false;
            IsDivisible = true;
            IsItemInteractable = false;
			CollisionPriority = 0.7f;

			// Kept apart from Gravity so Drop can restore it after a container has set the item's
			// Gravity to 0.
			BaseGravity = PixGame.PixelScale * 11 * 11;
            
			SetCollisionGroup("InventoryItem");
		}

		#endregion
		
		#region Methods

        public virtual bool CanPickup()
        {
            return true;
        }

        public virtual bool Pickup(PixEntity entity)
        {
            return true;
        }
		
		public override void Update(float secondsElapsed)
		{
			base.Update(secondsElapsed);
		}

        public virtual void Drop(RoomObject entity, bool useMomentum)
        {
            Room = entity.Room;
            Room.AddObject(this);

            X = entity.X + PixGame.PixelScale * 3;
            // Starts the item three scaled pixels right of the dropper and lifted by half its own
            // height.
            Y = entity.Y + PixGame.PixelScale * 3 - Height / 2;

			Gravity = BaseGravity;

			// The dropper's bottom edge becomes the floor level the item lands on.
			FloorLevel = entity.Y + entity.Height;

            // If the target room is in a different zone from the current room, the item goes
            // straight onto the floor with no toss.
            if (Room.Zone != AdventureGameState.Instance.CurrentRoom.Zone)
            {
                Y = FloorLevel - Height;
            }
            else
            {
                DX = PixGame.PixelScale * 15;
                DY = PixGame.PixelScale * -20;

                if (useMomentum)
                {
                    // The toss goes right unless the dropper is playing "WalkLeft", then the
                    // dropper's own horizontal speed is added; with PixelScale 1 and a dropper DX
                    // of -30 this gives -15 + -30 = -45.
                    if (entity.Animation.CurrentSequence.Name == "WalkLeft")
                        DX = -DX;

                    DX += entity.DX;
                }
            }

            PixGame.Instance.PlaySound(Sound, Volume);
        }
		#endregion
	}
}

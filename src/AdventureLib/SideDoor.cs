/*
 * A side-on door that switches between a closed and an open image and mask. Interact first asks
 * the optional OpenAction, which can stop the toggle by returning false. Closing pushes the actor
 * clear of the door. Opening checks which side the actor stands on against OpenableFromLeft and
 * OpenableFromRight. Each completed toggle plays a door sound.
 */
using System;
using PixelEngine;
using Microsoft.Xna.Framework;

namespace AdventureLib
{
	public class SideDoor : InteractableEntity
	{
		#region Fields

		private PixImage closedImage;
		private PixImage openImage;
		/// <summary>
		/// Each mask is built once from its image and swapped together with it, so the mask always
		/// matches the image shown.
		/// </summary>
		private PixMask closedMask;
		private PixMask openMask;

        private Func<PixEntity, bool> openAction;
		private bool open;

		#endregion
		
		#region Properties

        public Func<PixEntity, bool> OpenAction
        {
            get { return openAction; }
            set { openAction = value; }
        }

		public bool Open
		{
			get { return open; }
			set { open = value; }
		}

		public bool OpenableFromLeft { get; set; }

		public bool OpenableFromRight { get; set; }

		public override string ActionString
		{
			get
			{
				return Open ? "Close Door" : "Open Door";
			}
		}

		#endregion

		#region Constructor

		public SideDoor()
		{
			closedImage = PixGame.Instance.GetImage("SideDoor");
			openImage = PixGame.Instance.GetImage("SideDoorOpen");

			closedMask = new PixMask(closedImage);
			openMask = new PixMask(openImage);

			this.Image = closedImage;
			this.Mask = closedMask;

            OpenableFromLeft = OpenableFromRight = true;

			Depth = 0.8f;
            open = false;
		}

		#endregion

		#region Methods

		public override void  Interact(RoomObject entity)
		{
			base.Interact(entity);

            if (OpenAction != null && !OpenAction(entity))
            {
                return;
            }

            if (open)
            {
                float posX;

                // In the door's own room the actor is pulled back so its right edge sits three
                // scaled pixels inside the door's right edge. Example: door right 200, actor width
                // 16 and PixelScale 1 give posX 181. From another room the actor is pushed out to
                // the door's right edge.
                if (this.Room == entity.Room)
                {
                    posX = this.BoundingBox.Right - (entity.Width + PixGame.PixelScale * 3);

                    if (entity.X > posX)
                    {
                        entity.X = posX;
                    }
                }
                else
                {
                    posX = this.BoundingBox.Right;

                    if (entity.X < posX)
                    {
                        entity.X = posX;
                    }
                }

                this.Image = closedImage;
                this.Mask = closedMask;
            }
            else
            {
                // An actor whose right edge lies past the door's right edge counts as standing on
                // the right.
                if (entity.BoundingBox.Right > this.BoundingBox.Right)
                {
                    if (!OpenableFromRight)
                    {
                        if (entity is AdventurePlayer)
                        {
                            AdventureGameState.Instance.Player.SayText("It is locked.", 2.0f);
                            PixGame.Instance.PlaySound("Click", Volume);
                        }

                        return;
                    }
                }
                else
                {
                    if (!OpenableFromLeft)
                    {
                        if (entity is AdventurePlayer)
                        {
                            AdventureGameState.Instance.Player.SayText("It is locked.", 2.0f);
                            PixGame.Instance.PlaySound("Click", Volume);
                        }

                        return;
                    }
                }

                // Once opened from an allowed side, the door can be opened from either side
                // afterwards.
                OpenableFromLeft = OpenableFromRight = true;

				this.Image = openImage;
				this.Mask = openMask;
			}

			open = !open;
			PixGame.Instance.PlaySound("OpenDoor", Volume);
        }

		#endregion
    }
}

/*
 * Adds an open and closed state to an ItemContainer, toggled by Interact and shown by the two
 * named animation sequences. Opening shows a stored item again through PlaceItem. Closing takes
 * the item out of the room while the container keeps it in Item.
 */
using Microsoft.Xna.Framework.Graphics;
using PixelEngine;
using Microsoft.Xna.Framework;

namespace AdventureLib
{
	public class OpenableContainer : ItemContainer
	{

		#region Fields

		private string openAnimationSequence;
		private string closedAnimationSequence;

		#endregion

		#region Properties

		public string OpenAnimationSequence
		{
			get { return openAnimationSequence; }
			set { openAnimationSequence = value; }
		}

		public string ClosedAnimationSequence
		{
			get { return closedAnimationSequence; }
			set { closedAnimationSequence = value; }
		}

        public override string ActionString
        {
            get
            {
                return (Open ? "Close " : "Open ") + Name;
            }
        }

		#endregion

		#region Constructor

        public OpenableContainer()
		{
			OpenAnimationSequence = "Open";
			ClosedAnimationSequence = "Closed";
		}

		#endregion

		#region Methods

        /// <summary>
        /// Returning null while closed gives no item action to offer.
        /// </summary>
        public override string GetItemInteractText(InventoryItem item)
        {
            if (!Open)
                return null;

            return "Put " + item.Name + " in " + Name;
        }

		public override void AddedToGame()
		{
			base.AddedToGame();

			// The sequence follows Open at the moment of joining, so a container that starts open
			// also looks open.
			Animation.PlaySequence(Open ? OpenAnimationSequence : ClosedAnimationSequence);
		}

        public override void Interact(RoomObject entity)
        {
            base.Interact(entity);

            bool successful = false;

            if (Open)
            {
                successful = CloseContainer(entity);
            }
            else
            {
                successful = OpenContainer(entity);
            }

            // The click plays only when the open or close call reports success.
            if (successful)
            {
                PixGame.Instance.PlaySound("Click");
            }
        }

		/// <summary>
		/// Handles configuring this container to be open.
		/// </summary>
        public virtual bool OpenContainer(RoomObject entity)
        {
			Animation.PlaySequence(OpenAnimationSequence);

			if (Item != null)
			{
				PlaceItem();
			}

			Open = true;
			return true;
        }

		/// <summary>
		/// Hnadles configuring this containter to be closed.
		/// </summary>
        public virtual bool CloseContainer(RoomObject entity)
        {
			Animation.PlaySequence(ClosedAnimationSequence);
			
			// Only removes the item from the room; Item and its Container link stay set, so
			// reopening shows it again.
			if (Item != null)
			{
				Room.RemoveObject(Item);
			}

			Open = false;
			return true;
        }

        #endregion
    }
}

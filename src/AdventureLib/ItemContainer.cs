/*
 * Holds at most one InventoryItem and shows it on top of the container. AddItem, called directly
 * or through ItemInteract, refuses an item when one is already held. Unless forced, it also
 * refuses items larger than MaxItemWidth by MaxItemHeight and refuses while the container is
 * closed. A forced add to a closed container only records the item. An add while open runs
 * PlaceItem, which stops the item, sets its depth to ItemDepth, positions it and adds it to the
 * room. oldItemDepth stores the item's earlier depth for RemoveItem to restore.
 */
using Microsoft.Xna.Framework.Graphics;
using PixelEngine;
using Microsoft.Xna.Framework;
using System;

namespace AdventureLib
{
    public class ItemContainer : InteractableEntity
    {
		#region Fields

        /// <summary>
        /// Depth the held item had before PlaceItem or a forced add recorded it; RemoveItem writes
        /// it back.
        /// </summary>
        private float oldItemDepth;

        private bool open;
        private InventoryItem item;
        private float itemXOffset;
        private float itemYOffset;
        private bool centerItemX;
        private float itemDepth;
		private Action onAddItem;

		#endregion

		#region Properties

        public virtual bool Open
        {
            get { return open; }
            set { open = value; }
        }

        public InventoryItem Item
        {
            get { return item; }
            set { item = value; }
        }

        public virtual float ItemXOffset
        {
            get { return itemXOffset; }
            set { itemXOffset = value; }
        }

        public virtual float ItemYOffset
        {
            get { return itemYOffset; }
            set { itemYOffset = value; }
        }

        public bool CenterItemX
        {
            get { return centerItemX; }
            set { centerItemX = value; }
        }

        public float ItemDepth
        {
            get { return itemDepth; }
            set { itemDepth = value; }
        }

		public Action OnAddItem
		{
			get { return onAddItem; }
			set { onAddItem = value; }
		}

        public virtual int MaxItemWidth
        {
            get { return (int)Width; }
        }

        /// <summary>
        /// Fixed limit of twenty scaled pixels, independent of the container's own height.
        /// </summary>
        public virtual int MaxItemHeight
        {
            get { return PixGame.PixelScale * 20; }
        }

        #endregion

		#region Constructor

		public ItemContainer()
		{
			Depth = 0.45f;
            open = false;
            ItemDepth = 0.4f;
            ItemYOffset = PixGame.PixelScale;
            CenterItemX = true;
		}

		#endregion

		#region Methods
		
		public override void AddedToGame()
		{
			base.AddedToGame();
        }

        public override bool CanItemInteract(InventoryItem item)
        {
            // Offered as an item action only while open and empty, matching what an unforced
            // AddItem accepts.
            return Open && Item == null;
        }

        public override string GetItemInteractText(InventoryItem item)
        {
            return "Place " + item.Name;
        }

        public override void ItemInteract(InventoryItem item)
        {
            AddItem(item, false);
        }

        /// <summary>
        /// Adds an item to the Container if possible and returns a boolean 
        /// to indicate wether the item was already in the container
        /// </summary>
        /// <param name="item">The item to be added</param>
        /// <param name="force">Force the item to be added</param>
        public virtual bool AddItem(InventoryItem item, bool force)
        {
            if (Item != null)
            {
                return false;
            }

            // Size is checked before the open state, so an oversize item draws the "won't fit"
            // line even at a closed container.
            if (!force && (item.Width > MaxItemWidth || item.Height > MaxItemHeight))
            {
                AdventureGameState.Instance.Player.SayText("That won't fit!", 2.0f);
                return false;
            }

            if (!Open)
            {
                // A forced add while closed does not put the item in the room, so it stays hidden
                // until PlaceItem runs, as OpenableContainer does when opened.
                if (force)
                {
                    Item = item;
                    Item.Container = this;
                    Item.Room = Room;
                    oldItemDepth = Item.Depth;

                    return true;
                }

                return false;
            }

            // If the player held this item, the hand is emptied so the item is not in two places;
            // the item's sound plays only in that case.
            if (AdventureGameState.Instance.Player != null && AdventureGameState.Instance.Player.Item == item)
            {
                AdventureGameState.Instance.Player.Item = null;
                PixGame.Instance.PlaySound(item.Sound);
            }

            Item = item;
            
            PlaceItem();

			if (OnAddItem != null) OnAddItem();

            return true;
        }

        /// <summary>
        /// Removes an item from the Container if possible and returns a boolean 
        /// to indicate wether the item was removed or not
        /// </summary>
        /// <param name="item">The item to be removed</param>
        /// <param name="force">Force the item to be removed</param>
        public virtual bool RemoveItem(InventoryItem item, bool force)
        {
            // Works on the held Item field rather than the argument, removing it from the room and
            // clearing both links.
            if (Open || force)
            {
                Room.RemoveObject(Item);
                Item.Depth = oldItemDepth;
                Item.Container = null;
                Item = null;

                return true;
            }

            return false;
        }

        protected void PlaceItem()
        {
            Item.Container = this;
            Item.Room = Room;

            Item.Gravity = 0;
            Item.DX = 0;
            Item.DY = 0;

            oldItemDepth = Item.Depth;
            Item.Depth = ItemDepth;

            // A non-zero ItemXOffset takes precedence over centring. Example: a container at X 100
            // with Width 40 centres an item of Width 10 at X 115.
            if (CenterItemX && ItemXOffset == 0)
            {
                Item.X = X + (Width - Item.Width) / 2;
            }
            else
            {
                Item.X = X + ItemXOffset;
            }

            // Puts the item's bottom on the container's top edge, moved down by ItemYOffset.
            Item.Y = Y - Item.Height + ItemYOffset;

            Room.AddObject(Item);
        }

		#endregion
	}
}

using System;
using System.Linq;
using PixelEngine;

namespace AdventureLib
{
	public class InteractableEntity : RoomObject
	{
		private String actionString;
		private String lookAtString;

		/// <summary>
		/// The text that displays when the player can interact with
		/// this object.
		/// </summary>
		public virtual String ActionString
		{
			// An explicit action string wins. Otherwise a look-at text yields "Look at " plus
			// Name. With neither, null means there is nothing to offer.
			get
			{
				if (!String.IsNullOrEmpty(actionString))
				{
					return actionString;
				}
				if (!String.IsNullOrEmpty(LookAtString))
				{
					// If Name is null, this yields just "Look at ".
					return "Look at " + Name;
				}
				return null;
			}
			set { actionString = value; }
		}

		/// <summary>
		/// Return the value of the LookAtString property.
		/// </summary>
		public virtual string LookAtString
		{
			get { return lookAtString; }
			set { lookAtString = value; }
		}

		public InteractableEntity()
		{
			SetCollisionGroup("Interactable");
		}

		/// <summary>
		/// Returns a new InteractableEntity with the given image.
		/// </summary>
		/// <param name="imageName">The name of an image to set to the Image property.</param>
		public InteractableEntity(String imageName)
			: this()
		{
			this.Image = PixGame.Instance.GetImage(imageName);
		}

		/// <summary>
		/// Method called to determine whether the given item can interact
		/// with this object.
		/// </summary>
		/// <param name="item">An item from the player's inventory.</param>
		/// <returns>True if the item can be used in this context.</returns>
		public virtual bool CanItemInteract(InventoryItem item)
		{
			// By default no item works here; subclasses override this together with
			// GetItemInteractText and ItemInteract.
			return false;
		}

		/// <summary>
		/// Returns a string that serves as the UI text for interacting with
		/// this object using the given item.
		/// </summary>
		public virtual String GetItemInteractText(InventoryItem item)
		{
			return null;
		}

		/// <summary>
		/// Method called when the player interacts with this object using the given item
		/// from their inventory.
		/// </summary>
		public virtual void ItemInteract(InventoryItem item)
		{
		}

		/// <summary>
		/// Method called when the given entitiy can interact with this object
		/// normally.
		/// </summary>
		/// <param name="entity">Typically the player entity.</param>
		public virtual void Interact(RoomObject entity)
		{
			// Only the player triggers the look-at line, and AdventureGameState's player speaks
			// it, not the entity passed in.
			if (entity is AdventurePlayer)
			{
				if (!String.IsNullOrEmpty(LookAtString))
				{
					AdventureGameState.Instance.Player.SayText(LookAtString);
				}
			}
		}
	}

}

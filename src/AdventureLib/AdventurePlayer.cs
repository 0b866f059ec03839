/*
 * Drives the player character each frame. After base movement it picks walk animations from
 * changes in horizontal speed, finds the closest overlapping inventory item and interactable
 * entities, and stores them in three fields. It then acts on the Interact and Item buttons.
 * UpdateContext turns those fields and the carried Item into the two action prompts shown by the
 * game state. Freeze and Unfreeze gate both movement and interaction, and while interaction is off
 * Update clears the prompts and skips all collision and button handling.
 */
using System;
using PixelEngine;
using Microsoft.Xna.Framework;

namespace AdventureLib
{
    public class AdventurePlayer : MovingActor
    {
        /// <summary>
        /// Target of the Interact button, chosen in Update; an interactable inventory item under
        /// the player wins over other interactables.
        /// </summary>
        protected InteractableEntity collidingEntity;
        /// <summary>
        /// Entity the carried Item can be used on; found only while an Item is held, or taken from
        /// a colliding item that accepts the carried one.
        /// </summary>
        protected InteractableEntity collidingItemInteractableEntity;
        /// <summary>
        /// Closest overlapping inventory item, the candidate for pickup.
        /// </summary>
        protected InventoryItem collidingItem;

        public bool CanInteract { get; set; }

        /// <summary>
        /// At most one item is carried, since CanPickup refuses while this is set; the carried item
        /// is taken out of the game objects on pickup.
        /// </summary>
        public InventoryItem Item{ get; set; }
        public AdventurePlayer() : base()
        {
            SetCollisionGroup("Player");

            TextBubble.Text.Color = PixColor.Yellow;
            TextBubble.AvoidActionContext = true;
            TextBubble.Text.Depth -= .01f;
        }

        public override void AddedToGame()
        {
            base.AddedToGame();

            CanInteract = true;
            CanMove = true;
        }

        public override void RemovedFromGame()
        {
            base.RemovedFromGame();

            // Stale targets are dropped with the player, and UpdateContext then recomputes the
            // prompts with nothing held.
            collidingEntity = null;
            collidingItemInteractableEntity = null;
            collidingItem = null;
            Item = null;

            UpdateContext();
        }

        public void Freeze()
        {
            CanMove = false;
            CanInteract = false;
        }

        public void Unfreeze()
        {
            CanMove = true;
            CanInteract = true;
        }

        protected void Step()
        {
            PixGame.Instance.PlaySound("Step");
        }

        /// <summary>
        /// Lets prompts outlive the start of movement by one UpdateContext call.
        /// </summary>
        int frameDelay = 0;

        public void UpdateContext()
        {
            string entityActionString = null;
            string itemActionString = null;

            // Standing still sets frameDelay to 1; the first call while moving decrements it to 0
            // and still builds prompts; the next moving call skips this block, leaving only the
            // drop or default item prompt.
            if (DX == 0 || frameDelay > 0)
            {
                if (frameDelay > 0 && DX != 0)
                    frameDelay--;
                else
                    frameDelay = 1;

                if (collidingEntity != null)
                {
                    entityActionString = collidingEntity.ActionString;

                }

                // Using the carried item wins over taking a colliding item; a take prompt needs
                // the item to be pickable and either loose or in an open container.
                if (Item != null && collidingItemInteractableEntity != null && collidingItemInteractableEntity.CanItemInteract(Item))
                {
                    if (collidingItemInteractableEntity.CanItemInteract(Item))
                    {
                        itemActionString = collidingItemInteractableEntity.GetItemInteractText(Item);
                    }
                }
                else if (collidingItem != null && collidingItem.CanPickup() && (collidingItem.Container == null || collidingItem.Container.Open) )
                {
                    itemActionString = "Take " + collidingItem.Name;
                }
            }

            //display what we would do if pressing the item button with nothing colliding
            if (itemActionString == null && Item != null)
            {
                itemActionString = Item.DropActionString;
            }

            // Falls back to the subclass default, which may itself be null and clear the prompt.
            if (itemActionString == null)
            {
                itemActionString = GetDefaultItemActionString();
            }

            AdventureGameState.Instance.SetActionContext(entityActionString, itemActionString);
        }

        /// <summary>
        /// Base hook returns null, so empty hands with nothing nearby show no item prompt.
        /// </summary>
        protected virtual string GetDefaultItemActionString()
        {
            return null;
        }

        /// <summary>
        /// Refuses and speaks a line when an item is already held; the item argument is not
        /// consulted here.
        /// </summary>
        public virtual bool CanPickup(InventoryItem item)
        {
            if (Item != null)
            {
                SayText("My hands are full!", 2);
                return false;
            }

            return true;
        }

        public virtual bool CanInteractWith(InteractableEntity entity)
        {
            return true;
        }

        public virtual bool CanItemInteractWith(InteractableEntity entity)
        {
            return true;
        }

        public override void Update(float secondsElapsed)
        {
            // Values before the base move are kept so start-walking and stop transitions can be
            // detected afterwards.
            float lastX = this.X;
            float lastDX = this.DX;

            base.Update(secondsElapsed);

            // While frozen, prompts are cleared every frame and nothing below runs.
            if (CanInteract == false)
            {
                AdventureGameState.Instance.SetActionContext(null, null);
                return;
            }

            // Sequences change only when DX changes sign, so the current sequence is not restarted
            // each frame.
            if (DX > 0 && lastDX <= 0)
            {
                if (Animation.CurrentSequence.Name != "WalkRight")
                {
                    Animation.PlaySequence("WalkRight");
                }
            }

            if (DX < 0 && lastDX >= 0)
            {
                if (Animation.CurrentSequence.Name != "WalkLeft")
                {
                    Animation.PlaySequence("WalkLeft");
                }
            }

            if (this.DX == 0 && lastDX != 0)
            {
                UpdateContext();
            }

            // Animation speed follows movement speed: DX of 50 gives 1.0, and a stopped player
            // gives 0.
            Animation.CurrentSequence.AnimationSpeed = Math.Abs(DX) * .02f;

            //Find closest item first in case we are standing on top of the item
            var itemCollision = Scene.CheckClosestCollision(this, "InventoryItem") as InventoryItem;

            //check for closest interactable. We can then prefer items over this interactable if they are closer
            var interactCollision = Scene.CheckClosestCollision(this, this.Mask, "Interactable", entity =>
            {
                // Only interactables with a non-empty action string qualify, so entities without a
                // prompt cannot be targeted by Interact.
                InteractableEntity interactable = entity as InteractableEntity;
                if (interactable == null)
                    return false;

                return !String.IsNullOrEmpty(interactable.ActionString);
            }) as InteractableEntity;

            InteractableEntity itemInteractCollision = null;

            if (Item != null)
            {
                // Separate search for an entity that accepts the carried item; it may differ from
                // the Interact target.
                itemInteractCollision = Scene.CheckClosestCollision(this, this.Mask, "Interactable", entity =>
                {
                    InteractableEntity interactable = entity as InteractableEntity;
                    if (interactable == null)
                        return false;

                    return interactable.CanItemInteract(this.Item);
                }) as InteractableEntity;
            }

            InteractableEntity newCollidingEntity = null;

            //check if could collide with item item
            if (itemCollision != null && itemCollision.IsInteractable)
            {
                newCollidingEntity = itemCollision;
            }

            //if not, check normal interactables
            if (newCollidingEntity == null)
            {
                newCollidingEntity = interactCollision;
            }

            //now see which test priority
            if (itemCollision != null && itemCollision.IsItemInteractable && Item != null && itemCollision.CanItemInteract(Item))
            {
                // A colliding item that accepts the carried Item replaces the interactable found
                // by the search above.
                itemInteractCollision = itemCollision;
            }

            //Set new entity first since may need to close door before we pickup an item. Generally we do not want to pickup an item near an opened door
            if (collidingEntity != newCollidingEntity)
            {
                collidingEntity = newCollidingEntity; 
            }

            //finally, set our collisions
            if (collidingItem != itemCollision) 
            {
                collidingItem = itemCollision;
            }
                
            if (collidingItemInteractableEntity != itemInteractCollision)
            {
                collidingItemInteractableEntity = itemInteractCollision;
            }
            

            //if we are colliding with a side door that is still closed, we can't pass so stop us moving
            if (collidingEntity is SideDoor && ((SideDoor)collidingEntity).Open == false)
            {
                // Compares against the door's midpoint: a door at X 100 with width 20 has midpoint
                // 110, so a player at 105 moving right stops, while one at 115 moving right keeps
                // going away from it.
                if (X < collidingEntity.X + collidingEntity.Width / 2 && DX > 0)
                {
                    Stop();
                }

                if (X > collidingEntity.X + collidingEntity.Width / 2 && DX < 0)
                {
                    Stop();
                }
            }

            // Prompts are refreshed every frame once the targets are settled.
            UpdateContext();

            // The pose switches even when there is nothing to interact with; the interaction
            // itself also needs the CanInteractWith hook to agree.
            if (PixGameBase.InputManager.WasClicked("Interact"))
            {
                if (collidingEntity != null)
                {
                    if (CanInteractWith(collidingEntity))
                        collidingEntity.Interact(this);
                    UpdateContext();
                }

                SwitchPose();
            }

            if (PixGameBase.InputManager.WasClicked("Item"))
            {
                SwitchPose();
                if (Item != null)
                {
                    // With an item in hand, using it on the target comes first; if instead a
                    // takeable item is under the player, the player says the hands are full;
                    // otherwise the held item is dropped.
                    if (collidingItemInteractableEntity != null && Item != null && collidingItemInteractableEntity.CanItemInteract(Item) && CanItemInteractWith(collidingItemInteractableEntity))
                    {
                        collidingItemInteractableEntity.ItemInteract(Item);
                        UpdateContext();
                    }
                    else if (collidingItem != null && collidingItem.CanPickup())
                    {
                        SayText("My hands are full!", 2);
                    }
                    else if (Item != null)
                    {
                        DropItem();
                    }

                }
                else
                {
                    // Pickup needs the item's own CanPickup, the player's CanPickup and a
                    // successful Pickup call; the item is then detached from its container, only
                    // if that removal succeeds, or from its room.
                    if (collidingItem != null && collidingItem.CanPickup() && CanPickup(collidingItem))
                    {
                        if (collidingItem.Pickup(this))
                        {
                            if (collidingItem.Container != null)
                            {
                                if (collidingItem.Container.RemoveItem(collidingItem, false))
                                {
                                    Item = collidingItem;
                                }
                            }
                            else
                            {
                                collidingItem.Room.RemoveObject(collidingItem);
                                Item = collidingItem;
                            }
                            
                            // Item stays null when container removal failed, so nothing is removed
                            // or played; otherwise the carried item leaves the game objects and
                            // its sound plays.
                            if (Item != null)
                            {
                                PixGame.Instance.RemoveObject(Item);

                                PixGame.Instance.PlaySound(Item.Sound);
                            }
                        }
                    }
                    else
                    {
                        // Empty hands and nothing to take fall through to the subclass hook.
                        DoDefaultItemAction();
                    }
                }
            }
        }

        protected virtual void DoDefaultItemAction()
        {
        }

        /// <summary>
        /// Zeroing speed halts the walk animation until Update recomputes it from DX.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

            Animation.CurrentSequence.AnimationSpeed = 0;
        }

        /// <summary>
        /// Default drop keeps the player's momentum.
        /// </summary>
        public virtual void DropItem()
        {
            DropItem(true);
        }

        /// <summary>
        /// Item.Drop places the item, then the reference is cleared so the player is empty-handed;
        /// with nothing held this does nothing.
        /// </summary>
        public virtual void DropItem(bool useMomentum)
        {
            if (Item != null)
            {
                Item.Drop(this, useMomentum);

                Item = null;
            }
        }
    }
}

/*
 * A door that refuses passage while Locked and unlocks when the player uses the item whose Name
 * equals Key. It installs its own Open method as the OpenAction gate. When SaveStateName is set,
 * the locked state is read back from saved state in AddedToGame and saved as false on unlock.
 */
using Microsoft.Xna.Framework;
using PixelEngine;

namespace AdventureLib
{
    public class LockableDoor : Door
    {
        public string Key { get; set; }
        public bool Locked { get; set; }
        public string SaveStateName { get; set; }
        public string LockSound { get; set; }

        public LockableDoor()
        {
            OpenAction = Open;
            LockSound = "DoorUnlock";
        }
        public override void AddedToGame()
        {
            base.AddedToGame();
            if (!string.IsNullOrEmpty(SaveStateName))
            {
                if (PixSaveState.HasKey(SaveStateName))
                {
                    Locked = PixSaveState.GetBool(SaveStateName);
                }
            }
        }

        /// <summary>
        /// The player hears the locked sound and says a line; any other actor is simply turned away
        /// while the door is locked.
        /// </summary>
        private bool Open(PixEntity entity)
        {
            if (entity is AdventurePlayer)
            {
                if (Locked)
                {
                    PixGame.Instance.PlaySound("LockedDoor", Volume);
                    AdventureGameState.Instance.Player.SayText("It's locked.");
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return !Locked;
            }
        }

        public override bool CanItemInteract(InventoryItem item)
        {
            // Uses plain string equality, so a null Key matches only an item whose Name is null.
            return item.Name == Key;
        }
        public override string GetItemInteractText(InventoryItem item)
        {
            return "Unlock Door with " + item.Name;
        }

        public override void ItemInteract(InventoryItem item)
        {
            // Unlocking uses up the player's held item. The saved false value keeps the door
            // unlocked when AddedToGame reads it back later.
            AdventureGameState.Instance.Player.Item = null;
            Locked = false;
            if (!string.IsNullOrEmpty(SaveStateName))
            {
                PixSaveState.SetBool(SaveStateName, false);
            }
            PixGame.Instance.PlaySound(LockSound, Volume);
        }
    }
}

/*
 * An interactable door that moves a moving actor to its linked OtherDoor. Interact first checks
 * the optional OpenAction gate. Transport then places the actor at the other door, copies that
 * door's movement limits and, for the player, switches the current room. After a successful move
 * the actor is stopped, the camera snaps if the door is instant, and the door sound plays.
 */
using System;
using Microsoft.Xna.Framework;
using PixelEngine;

namespace AdventureLib
{
    public class Door : InteractableEntity
    {

        public Door() : this("Door") { }

        public Door(string doorImage)
        {
            Image = PixGame.Instance.GetImage(doorImage);
            ActionString = "Open Door";
            DoorSound = "OpenDoor";
            CollisionPriority = .4f;
            Depth = .9f;
            // These unbounded defaults are copied onto arriving entities by Transport, so a plain
            // door leaves movement unlimited.
            ForceStartMoveX = float.MinValue;
            ForceEndMoveX = float.MaxValue;
        }

        public Door OtherDoor { get; set; }
        public Func<PixEntity, bool> OpenAction { get; set; }
        public bool InstantTransport { get; set; }
        public string DoorSound { get; set; }
        public float DoorEntityYOffset { get; set; }
        public float DoorEntityXOffset { get; set; }
        public float ForceStartMoveX { get; set; }
        public float ForceEndMoveX { get; set; }
        public override void Interact(RoomObject entity)
        {
            base.Interact(entity);
            // A false result from OpenAction cancels the transport and the sound.
            if (OpenAction != null && !OpenAction(entity))
            {
                return;
            }
            float volume = Volume;
            if (entity is MovingActor && Transport(entity as MovingActor))
            {
                if (entity is MovingActor)
                {
                    (entity as MovingActor).Stop();
                }
                if (InstantTransport && entity == AdventureGameState.Instance.CameraFocusEntity)
                {
                    AdventureGameState.Instance.MoveCameraInstantly = true;
                    AdventureGameState.Instance.UpdateCamera();
                }
                if (DoorSound != null)
                {
                    // Plays at the louder of this door's volume and the linked door's volume.
                    PixGame.Instance.PlaySound(DoorSound, OtherDoor == null ? volume : Math.Max(volume, OtherDoor.Volume));
                }
            }
        }

        protected virtual bool Transport(MovingActor entity)
        {
            if (OtherDoor != null)
            {
                entity.Room = OtherDoor.Room;
                entity.X = OtherDoor.X + OtherDoor.DoorEntityXOffset;
                // Aligns the entity's bottom with the bottom of the destination door, then adds
                // that door's DoorEntityYOffset. A door at Y 100 with height 32 and an entity of
                // height 24 gives 108 plus the offset.
                entity.Y = OtherDoor.Y + (OtherDoor.Height - entity.Height) + OtherDoor.DoorEntityYOffset;
                entity.ForceStartMoveX = OtherDoor.ForceStartMoveX;
                entity.ForceEndMoveX = OtherDoor.ForceEndMoveX;
                if (entity is AdventurePlayer)
                {
                    AdventureGameState.Instance.SetRoom(OtherDoor.Room);
                }
                return true;
            }
            // With no linked door nothing moves, and Interact plays no sound.
            return false;
        }

    }
}

/*
 * A rectangular area of the world, RoomWidth by RoomHeight, placed at StartX and StartY within a
 * named zone, with an optional backdrop and a list of owned room objects. Added objects are
 * tracked in RoomObjects, and doors also in Doors; they enter the game right away only when the
 * current room shares this zone, and otherwise join when the room itself is added. Exit properties
 * combine the exit flags with optional side doors, and neighbours are found by asking the game
 * state which room contains a point just past either edge.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PixelEngine;

namespace AdventureLib
{
    public class Room : PixObject
    {
        /// <summary>
        /// Sizes are in screen pixels; with a PixelScale of 4 a room would be 512 by 192.
        /// </summary>
        public static int RoomWidth = 128 * PixGame.PixelScale;
        public static int RoomHeight = 48 * PixGame.PixelScale;

        /// <summary>
        /// Floor lines are measured up from the room bottom: with Floor 0, RoomHeight 48 and
        /// PixelScale 1, front is 46, mid 45 and back 44.
        /// </summary>
        public int FloorFrontOffset = PixGame.PixelScale * 2;
        public int FloorMidOffset = PixGame.PixelScale * 3;
        public int FloorBackOffset = PixGame.PixelScale * 4;
        
        public string Zone { get; protected set; }

        /// <summary>
        /// Set by SetScene; null if the scene given is not a pixel scene.
        /// </summary>
        protected PixPixelScene scene;

        PixDrawable backdrop;

        protected List<RoomObject> RoomObjects = new List<RoomObject>();
        public float StartX { get; protected set; }
        public float StartY { get; protected set; }

        public float StartMoveX { get; set; }
        public float EndMoveX { get; set; }
        
        public float CameraYOffset { get; set; }

        public string PlayerSayText { get; set; }
        
        public List<Door> Doors { get; private set; }
        
        public float Floor { get; protected set; }

        public PixColor BackgroundColor { get; set; }
        
        public virtual SideDoor LeftDoor { get; protected set; }

        protected bool hasLeftExit = false;
        /// <summary>
        /// Passable on the left when an exit exists and there is no door, the door is open, or it
        /// can be opened from the right, the side the player is on while inside.
        /// </summary>
        public virtual bool HasLeftExit 
        { 
            get 
            { 
                return hasLeftExit && (LeftDoor == null || LeftDoor.Open == true || LeftDoor.OpenableFromRight == true); 
            } 
        }
        
        public virtual SideDoor RightDoor { get; protected set; }
        
        protected bool hasRightExit = false;
        /// <summary>
        /// Mirror of HasLeftExit for the right side.
        /// </summary>
        public virtual bool HasRightExit 
        { 
            get 
            { 
                return hasRightExit && (RightDoor == null || RightDoor.Open == true || RightDoor.OpenableFromLeft == true); 
            } 
        }
        
        /// <summary>
        /// True until the first Stop; subclasses can read it to tell the first start from later
        /// ones.
        /// </summary>
        protected bool firstStart = true;
        
        public float EndX
        {
            get 
            {
                return StartX + RoomWidth;
            }
        }
        
        public float EndY
        {
            get 
            {
                return StartY + RoomHeight;
            }
        }

        public float FloorFront
        {
            get
            {
                return Floor + RoomHeight - FloorFrontOffset;
            }
        }

        public float FloorMid
        {
            get
            {
                return Floor + RoomHeight - FloorMidOffset;
            }
        }

        public float FloorBack
        {
            get
            {
                return Floor + RoomHeight - FloorBackOffset;
            }
        }
        
        public Room(string zone, float startX, float startY, string backdropName)
        {
            this.Zone = zone;
            this.StartX = startX;
            this.StartY = startY;

            // Floor starts at the room top; subclasses may move it through the protected setter.
            this.Floor = StartY;

            BackgroundColor = PixColor.Black;    

            if (backdropName != null)
            {
                this.backdrop = new PixDrawable()
                {
                    Image = PixGame.Instance.GetImage(backdropName),
                    X = StartX,
                    Y = StartY,
                    Scale = PixGame.PixelScale,
                    Depth = 0.98f
                };
            }

            // The walkable range defaults to the full room width.
            StartMoveX = StartX;
            EndMoveX = EndX;

            Doors = new List<Door>();
        }

         public override void SetScene(PixScene scene)
        {            
            this.scene = scene as PixPixelScene;

            if (backdrop != null)
            {
                // The backdrop receives the scene passed in, even when the cast above gave null.
                backdrop.SetScene(scene);
            }
        }

        public override void AddedToGame()
        {
            base.AddedToGame();

            // Room objects enter and leave the scene with the room, so they are live only while
            // the room is in the game.
            foreach (var roomObject in RoomObjects)
            {
                scene.AddObject(roomObject);
            }
        }

        public override void RemovedFromGame()
        {
            base.RemovedFromGame();

            foreach (var roomObject in RoomObjects)
            {
                scene.RemoveObject(roomObject);
            }
        }

        public override void Draw()
        {
            //Can't see this room
            if (this.StartX > scene.CameraX + AdventureGame.Instance.ScreenWidth || this.EndX < scene.CameraX || this.StartY > scene.CameraY + AdventureGame.Instance.ScreenHeight || this.EndY < scene.CameraY)
                return;

            if (backdrop != null)
            {
                backdrop.Draw();
            }
        }

        public void AddLeftExit()
        {
            this.hasLeftExit = true;
        }

        public void AddLeftExit(SideDoor door)
        {
            AddLeftExit();

            this.LeftDoor = door;
        }

        public void AddRightExit()
        {
            this.hasRightExit = true;
        }

        public void AddRightExit(SideDoor door)
        {
            AddRightExit();

            this.RightDoor = door;
        }

        public virtual bool HasObjectLeft()
        {
            return HasObjectLeft(FloorMid);
        }

        /// <summary>
        /// y is ignored; unlike HasLeftExit, a closed door counts as blocking even when it is
        /// openable from the right.
        /// </summary>
        public virtual bool HasObjectLeft(float y)
        {
            return hasLeftExit && (LeftDoor == null || LeftDoor.Open == true);
        }

        public virtual bool HasObjectRight()
        {
            return HasObjectRight(FloorMid);
        }

        public virtual bool HasObjectRight(float y)
        {
            return hasRightExit && (RightDoor == null || RightDoor.Open == true);
        }

        public Room GetRoomToLeft()
        {
            // Probes one unit past the left edge and one below the top; a room starting at X 512
            // probes X 511.
            return AdventureGameState.Instance.GetContainingRoom(Zone, StartX - 1, StartY + 1);
        }

        public Room GetRoomToRight()
        {
            return AdventureGameState.Instance.GetContainingRoom(Zone, EndX + 1, StartY + 1);
        }

        public void AddObject(RoomObject roomObject, float bottomY)
        {
            // Aligns the object's bottom with bottomY: height 20 and bottomY 100 give Y 80.
            roomObject.Y = bottomY - roomObject.Height;

            AddObject(roomObject);
        }

        public void AddObject(RoomObject roomObject)
        {
            roomObject.Room = this;

            AddObject(roomObject, true);
            
            // Only this overload registers doors in Doors, though RemoveObject always unregisters
            // them.
            if (roomObject is Door)
            {
                Doors.Add(roomObject as Door);
            }
        }

        public void AddObject(RoomObject roomObject, bool addToScene)
        {
            roomObject.Room = this;

            RoomObjects.Add(roomObject);

            if (addToScene)
            {
                // Objects enter the game only when the current room is in the same zone; otherwise
                // they are added with the room later.
                if (AdventureGameState.Instance.CurrentRoom != null && AdventureGameState.Instance.CurrentRoom.Zone == this.Zone)
                {
                    PixGame.Instance.AddObject(roomObject);
                }
            }

            // Runs after registration and any scene addition.
            roomObject.AddedToRoom();
        }

        public void RemoveObject(RoomObject roomObject)
        {
            RemoveObject(roomObject, true);
        }

        public void RemoveObject(RoomObject roomObject, bool removeFromScene)
        {
            RoomObjects.Remove(roomObject);

            if (roomObject is Door)
            {
                Doors.Remove(roomObject as Door);
            }

            if (removeFromScene)
            {
                // Removal goes through this room's scene rather than the game.
                scene.RemoveObject(roomObject);
            }
        }

        public override void Update(float secondsElapsed)
        {
        }

        public virtual void Start()
        {
            // A one-shot line spoken when the player is in this room as it starts, then cleared so
            // it is not repeated.
            if (AdventureGameState.Instance.Player.Room == this && PlayerSayText != null)
            {
                AdventureGameState.Instance.Player.SayText(PlayerSayText);
                PlayerSayText = null;
            }
        }

        public virtual void Stop()
        {
            firstStart = false;
        } 
    }
}

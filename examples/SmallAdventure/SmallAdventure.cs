/*
 * Builds a small three-room adventure on AdventureLib. SmallGame loads content, sets up input,
 * registers an in-game state and a pause-menu state, and switches to the in-game one. When
 * HouseState starts it lays out the hall, kitchen and cellar with their doors, furniture, the
 * player and a cat. HouseState also keeps its own map from room to name, filled by NewRoom, so
 * that RoomName can report the player's room, which the host prints after each command.
 */
using System.Collections.Generic;
using AdventureLib;
using PixelEngine;

namespace SmallAdventure
{
    public class SmallGame : AdventureGame
    {
        public SmallGame() : base(960, 544, false, false)
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();
            ConfigureInput();
            AboutDialog.GameNameAndVersion = "Small Adventure 1.0";
            AddGameState("InGame", new HouseState());
            AddGameState("PauseMenu", new PauseMenuState("Find the way into the cellar.", true));
            SetGameState("InGame");
        }
    }

    public class HouseState : AdventureGameState
    {
        private readonly Dictionary<Room, string> roomNames = new Dictionary<Room, string>();

        public string RoomName(Room room)
        {
            // A null room prints as "nowhere". A room not made through NewRoom is missing from the
            // map, so the indexer throws KeyNotFoundException.
            return room == null ? "nowhere" : roomNames[room];
        }

        /// <summary>
        /// Registers the room with the base state under its name and records the same name in the
        /// local map that RoomName reads.
        /// </summary>
        private Room NewRoom(string name, string zone, float x, float y)
        {
            var room = new Room(zone, x, y, name);
            AddRoom(name, room);
            roomNames[room] = name;
            return room;
        }

        public override void Start()
        {
            base.Start();

            Room hall = NewRoom("Hall", "House", 0, 0);
            // The kitchen sits one room width to the right of the hall, in the same zone, which is
            // what the side door connects.
            Room kitchen = NewRoom("Kitchen", "House", Room.RoomWidth, 0);
            // The cellar is two room heights below the hall and in its own zone, so it is reached
            // only by the locked door.
            Room cellar = NewRoom("Cellar", "Cellar", 0, Room.RoomHeight * 2);
            hall.PlayerSayText = "What a quiet old house.";

            AddSideDoor(new SideDoor() { Name = "Kitchen Door" }, hall, kitchen);
            // The locked cellar door stands at one eighth of the hall's width and needs the "Key"
            // item. Its lock state is saved under "CellarDoorLocked". It joins the stairs placed
            // at half the cellar's width.
            AddDoor(hall, new LockedDoor() { Name = "Cellar Door", Key = "Key", SaveStateName = "CellarDoorLocked" }, Room.RoomWidth / 8, 0,
                    cellar, new Door() { Name = "Stairs Up" }, Room.RoomWidth / 2, 0, "OpenDoor");

            var cupboard = new OpenableContainer() { Name = "Cupboard" };
            cupboard.InitializeFromSimpleImage("Cupboard");
            cupboard.X = kitchen.StartX + Room.RoomWidth / 2;
            kitchen.AddObject(cupboard, kitchen.FloorBack);
            // The key starts inside the kitchen cupboard, so the player has to open the cupboard
            // before the cellar door can be unlocked.
            cupboard.AddItem(new InventoryItem("Key") { Name = "Key" }, true);

            var painting = new InteractableEntity("Painting") { Name = "Painting", LookAtString = "A stern old cat in a golden frame." };
            painting.X = kitchen.StartX + Room.RoomWidth / 4;
            // Subtracting the painting's height puts its bottom edge on the kitchen's back floor
            // line.
            kitchen.AddObject(painting, kitchen.FloorBack - painting.Height);

            var shelf = new ItemContainer() { Name = "Shelf", Open = true };
            shelf.InitializeFromSimpleImage("Shelf");
            shelf.X = cellar.StartX + Room.RoomWidth / 4;
            cellar.AddObject(shelf, cellar.FloorBack - shelf.Height * 2);

            Player = new AdventurePlayer() { Name = "Me" };
            Player.InitializeFromSimpleImage("Player");
            Player.Room = hall;
            Player.X = hall.StartX + Room.RoomWidth / 3;
            // Subtracting the player's height puts its feet on the hall's front floor line. The
            // cat is placed the same way.
            Player.Y = hall.FloorFront - Player.Height;
            scene.AddObject(Player);

            var cat = new Cat();
            cat.Room = kitchen;
            cat.X = kitchen.StartX + Room.RoomWidth * 3 / 4;
            cat.Y = kitchen.FloorFront - cat.Height;
            scene.AddObject(cat);

            SetRoom(hall);
            CameraFocusEntity = Player;
            MoveCameraInstantly = true;
            // Fades out instantly and then fades in over half a second, so the first frames begin
            // dark.
            FadeOut(0);
            FadeIn(0.5f);
        }
    }

    public class Cat : BehavingActor
    {
        public Cat()
        {
            Name = "Cat";
            InitializeFromSimpleImage("Cat");
            sayTextBucket.Add("Meow.");
            sayTextBucket.Add("Purr...");
            sayTextBucket.Add("Have you seen the cellar?");
        }
    }
}

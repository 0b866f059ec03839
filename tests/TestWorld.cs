/*
 * Builds a repeatable game for the tests and drives it frame by frame. TestGame.Play resets saves,
 * the random seed and the store and input statics, then starts the engine with a TestWorld as the
 * "InGame" state and a pause menu. TestWorld.Start lays out the rooms, doors, containers, items
 * and the player, and its helpers add more afterwards. Every frame run through Frames adds the
 * texts drawn that frame to Seen. Test parallelization is off because these statics are shared
 * across tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PixelEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdventureLib.Tests
{
    /// <summary>
    /// The tests' game, joined as a game joins the library. Zone "House": rooms A and B side by
    /// side, joined by a side door; a sign, a shelf, a ball and a locked door (key "Key") in A;
    /// a box holding the key and stairs in B. Zone "Cellar": room C, over B's place, behind the
    /// locked door.
    /// </summary>
    public class TestGame : AdventureGame
    {
        /// <summary>
        /// The game's Log is pointed here in the constructor, so tests can read what the game
        /// wrote.
        /// </summary>
        public readonly StringWriter Out = new StringWriter();
        /// <summary>
        /// Never cleared, so it holds every text drawn in any frame since Play, not just the last
        /// frame.
        /// </summary>
        public readonly HashSet<string> Seen = new HashSet<string>();
        private readonly bool canSave;

        private TestGame(bool supportsTouch, bool touchOnly, bool canSave) : base(960, 544, supportsTouch, touchOnly)
        {
            this.canSave = canSave;
            Log = Out;
        }

        public static TestGame Play(bool supportsTouch = false, bool touchOnly = false, bool canSave = true,
                                    EAppStore store = EAppStore.PlayStation, bool controller = false, bool titleSafe = false)
        {
            // Deleting all saves and seeding Random with 3 lets each test start from the same
            // state and random sequence.
            PixSaveState.DeleteAll();
            PixGame.Random.Seed(3);
            AppStore.StoreType = store;
            AppStore.NeedsTitleSafeArea = titleSafe;
            AppStore.CanOpenURLs = true;
            var game = new TestGame(supportsTouch, touchOnly, canSave);
            // Set after the game is built but before Initialize and LoadContent run.
            InputManager.ControllerIsPrimary = controller;
            game.Initialize();
            game.LoadContent();
            // The three frames after switching let the new state run before the test gets the
            // game.
            game.SetGameState("InGame");
            game.Frames(3);
            return game;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            ConfigureInput();
            AboutDialog.GameNameAndVersion = "Test Game 1.0";
            AddGameState("InGame", new TestWorld());
            AddGameState("PauseMenu", new PauseMenuState("Find the cellar.", canSave));
        }

        /// <summary>
        /// Casts the current adventure state, so it only works while a TestWorld is that state, as
        /// it is after Play.
        /// </summary>
        public TestWorld World { get { return (TestWorld)AdventureGameState.Instance; } }
        public AdventurePlayer Player { get { return World.Player; } }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame(1 / 60f);
                Seen.UnionWith(DrawnTexts);
            }
        }

        public void Seconds(float seconds)
        {
            // The frame count is truncated: 0.5 s gives 30 frames, and 0.01 s gives none.
            Frames((int)(seconds * 60));
        }

        public void Hold(string name, float seconds)
        {
            // Holds for the given time, then runs one more frame with the input released so the
            // game sees the release.
            InputManager.Hold(name);
            Seconds(seconds);
            InputManager.Release(name);
            Frames(1);
        }

        public void Press(string name)
        {
            // One frame held and one frame released makes a single press followed by its release.
            InputManager.Hold(name);
            Frames(1);
            InputManager.Release(name);
            Frames(1);
        }

        /// <summary>Puts the player at x in its zone, standing still, and lets it see what is there.</summary>
        public void PutPlayer(float x)
        {
            // Stopping first leaves the player standing at the new x; the three frames let the
            // game react to where it now is.
            Player.Stop();
            Player.X = x;
            Frames(3);
        }
    }

    public class TestWorld : AdventureGameState
    {
        public Room A, B, C;
        public SideDoor Side;
        public LockedDoor Locked;
        public Door Back;
        public Stairs Stairs;
        public OpenableContainer Box;
        public ItemContainer Shelf;
        public InteractableEntity Sign;
        public InventoryItem Key, Ball;

        public override void Start()
        {
            base.Start();
            // A sits at x 0 and B one room width to the right, both in zone "House"; C takes B's
            // position but is in zone "Cellar".
            AddRoom("A", A = new Room("House", 0, 0, null) { PlayerSayText = "Hello, house." });
            AddRoom("B", B = new Room("House", Room.RoomWidth, 0, null));
            AddRoom("C", C = new Room("Cellar", Room.RoomWidth, 0, null));
            AddSideDoor(Side = new SideDoor() { Name = "Side Door" }, A, B);
            // The locked door at x 100 in A opens with the item named "Key" and leads to C's plain
            // door at x 600.
            AddDoor(A, Locked = new LockedDoor() { Name = "Cellar Door", Key = "Key", SaveStateName = "Locked" }, 100, 0, C, Back = new Door(), 600, 0, "OpenDoor");
            Sign = Place(new InteractableEntity("Sign") { Name = "Sign", LookAtString = "Keep out of the cellar." }, A, 500, A.FloorBack);
            Shelf = Place(new ItemContainer() { Name = "Shelf", Open = true }, A, 800, A.FloorBack - 100, "Shelf");
            Ball = Place(new InventoryItem("Ball") { Name = "Ball" }, A, 650, A.FloorFront);
            // The ball's floor level is the front floor it was placed on.
            Ball.FloorLevel = A.FloorFront;
            Box = Place(new OpenableContainer() { Name = "Box" }, B, B.StartX + 300, B.FloorBack, "Box");
            Box.AddItem(Key = new InventoryItem("Key") { Name = "Key" }, true);
            Stairs = Place(new Stairs("Stairs") { UpperYOffset = -100 }, B, B.StartX + 800, B.FloorBack);

            // The player starts in A at x 300, with Y set so its bottom rests on the front floor.
            Player = new AdventurePlayer() { Name = "Me", Room = A, X = 300 };
            Player.InitializeFromSimpleImage("Player");
            Player.Y = A.FloorFront - Player.Height;
            scene.AddObject(Player);
            SetRoom(A);
            CameraFocusEntity = Player;
            MoveCameraInstantly = true;
        }

        /// <summary>
        /// The image, if given, is loaded before the entity is placed, with x set and its bottom at
        /// the given height.
        /// </summary>
        private T Place<T>(T entity, Room room, float x, float bottom, string image = null) where T : RoomObject
        {
            if (image != null)
                entity.InitializeFromSimpleImage(image);
            entity.X = x;
            room.AddObject(entity, bottom);
            return entity;
        }

        public TestCat AddCat(Room room, float x)
        {
            var cat = new TestCat() { Room = room, X = x };
            // Height is known here because the constructor has already loaded the cat's image.
            cat.Y = room.FloorFront - cat.Height;
            scene.AddObject(cat);
            return cat;
        }

        /// <summary>A room of zone "Inside" behind a door at A's x = 330: an interior door (0), one on the right (1) or a flipside door (2).</summary>
        public Room JoinInside(Door outside, Door inside, int kind)
        {
            // The room sits four room heights down; any kind other than 0 or 1 makes a flipside
            // door.
            var room = new Room("Inside", 0, Room.RoomHeight * 4, null);
            AddRoom("Inside", room);
            if (kind == 0)
                AddDoorToInterior(A, outside, 330, 0, room, inside);
            else if (kind == 1)
                AddDoorToInteriorRight(A, outside, 330, 0, room, inside);
            else
                AddDoorToFlipside(A, outside, 330, 0, room, inside, "OpenDoor");
            return room;
        }

        public void AddDoorBetween(Room room1, Door door1, float x1, Room room2, Door door2, float x2)
        {
            // Both doors use a vertical offset of 0 and the "OpenDoor" image.
            AddDoor(room1, door1, x1, 0, room2, door2, x2, 0, "OpenDoor");
        }

        public void AddControl(UIElement control)
        {
            mainDock.Children.Add(control);
        }
    }

    public class TestCat : BehavingActor
    {
        public TestCat()
        {
            Name = "Cat";
            InitializeFromSimpleImage("Cat");
            // "Meow." is the only line the cat's constructor gives it to say.
            sayTextBucket.Add("Meow.");
        }

        public void BeCustom()
        {
            Behavior = EActorBehavior.Custom;
        }
    }
}

/*
 * Runs the adventure play screen: it builds the on-screen layout, keeps a registry of rooms
 * grouped by zone, decides which zone's rooms are in the scene, and drives the camera. Subclasses
 * register rooms with AddRoom and connect them with the door helpers, which place doors from room
 * bounds and link each pair through OtherDoor. Start must run before SetRoom or UpdateCamera,
 * because it creates the scene they both use; Stop pops that scene and empties the registries.
 * Each Update moves the current room to follow CameraFocusEntity, then moves the camera, then
 * updates the particles. The constructor stores the object in the static Instance that doors and
 * other objects call back through.
 */
using System;
using System.Collections.Generic;
using PixelEngine;

namespace AdventureLib
{
    public class AdventureGameState : PopupGameState
    {
        /// <summary>
        /// The room whose Start ran most recently; null before the first SetRoom and after Stop.
        /// </summary>
        private Room currentRoom;
        public AdventurePlayer Player { get; protected set; }
        /// <summary>
        /// Rooms keyed by name. AddRoom with a repeated name replaces this entry, but the earlier
        /// room stays in its zone list.
        /// </summary>
        private Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        /// <summary>
        /// Rooms that share a Zone string, in registration order. SetRoom adds or removes a whole
        /// list from the scene at once, and GetContainingRoom searches a single list.
        /// </summary>
        private Dictionary<string, List<Room>> zones = new Dictionary<string, List<Room>>();
        protected PixPixelScene scene;
        protected Dock baseDock;
        protected Dock mainDock;
        protected TextTouchButton menuButton;
        public bool MoveCameraInstantly { get; set; }
        public RoomObject CameraFocusEntity { get; set; }
        public bool CenterCameraOnEntity { get; set; }
        public PixelParticleSystem PixelParticleSystem { get; private set; }
        private ScreenFade screenFade;
        /// <summary>
        /// Letterbox heights in pixels. Both stay 0 unless the store needs a title-safe area. On
        /// touch-only devices UpdateCamera overwrites BottomLetterbox every call with the height of
        /// the control dock.
        /// </summary>
        public float TopLetterbox = 0;
        public float BottomLetterbox = 0;
        public float FadeLevel
        {
            get
            {
                return screenFade.CurrentValue;
            }
        }
        protected Dock inputButtonDock;
        protected static AdventureGameState instance;
        /// <summary>
        /// The BottomLetterbox value seen by the previous UpdateCamera. When it changes, the camera
        /// jumps to its new target instead of easing there.
        /// </summary>
        private float lastBottomLetterbox;
        public ActionContextDisplay ActionContextDisplay { get; private set; }
        public static AdventureGameState Instance
        {
            get
            {
                return instance;
            }
        }

        public Room CurrentRoom
        {
            get
            {
                return currentRoom;
            }
        }

        public IEnumerable<Room> AllRooms
        {
            get
            {
                return rooms.Values;
            }
        }

        public IEnumerable<List<Room>> Zones
        {
            get
            {
                return zones.Values;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a zone that no registered room uses.
        /// </summary>
        public List<Room> GetZone(string zone)
        {
            return zones[zone];
        }

        /// <summary>
        /// Builds a centered dock that holds a vertical stack. The stack contains, in order: an
        /// optional top letterbox, the main dock, the touch control dock on touch-only devices, and
        /// an optional bottom letterbox. The main dock holds the action prompt text, the menu
        /// button, the game touch area and the interrupt button.
        /// </summary>
        public AdventureGameState() : base(PixGame.Instance.GetImage("PopupOutlineNinePatch"))
        {
            DrawScene = true;
            UpdateWhenPaused = false;
            instance = this;
            PixelParticleSystem = new PixelParticleSystem(PixGame.PixelScale, 256);
            if (AppStore.NeedsTitleSafeArea)
            {
                // Five percent of the screen height, for example 36 px each on a 720 px tall
                // screen.
                TopLetterbox = BottomLetterbox = PixGame.Instance.ScreenHeight * 0.05f;
            }


            baseDock = new Dock();
            baseDock.HorizontalAlignment = EHorizontalAlignment.Centered;
            baseDock.VerticalAlignment = EVerticalAlignment.Centered;
            Element = baseDock;

            VerticalStack stack = new VerticalStack();
            stack.HorizontalAlignment = EHorizontalAlignment.Centered;
            stack.VerticalAlignment = EVerticalAlignment.Centered;
            baseDock.Children.Add(stack);

            if (TopLetterbox > 0)
            {
                UIElement topLetterbox = new UIElement();
                topLetterbox.HorizontalAlignment = EHorizontalAlignment.Centered;
                topLetterbox.Height = TopLetterbox;
                topLetterbox.BackgroundColor = PixColor.Black;
                stack.Children.Add(topLetterbox);
            }

            mainDock = new Dock();
            mainDock.VerticalAlignment = EVerticalAlignment.Centered;
            mainDock.VerticalPadding = PixGame.PixelScale * 2;
            // Horizontal padding is two scaled pixels, or the title-safe inset when that is wider.
            mainDock.HorizontalPadding = (float)Math.Max(PixGame.Instance.TitleSafeArea.X, PixGame.PixelScale * 2);
            mainDock.HorizontalAlignment = EHorizontalAlignment.Centered;
            stack.Children.Add(mainDock);

            EActionContextDisplayType displayType;
            // Controller-first input takes priority. The two store types checked next get keyboard
            // prompts, and every other case gets touch prompts.
            if (PixGame.InputManager.UseControllerAsPrimaryInput())
            {
                displayType = EActionContextDisplayType.GamePad;
            }
            else if (AppStore.StoreType == EAppStore.GooglePlayStore || AppStore.StoreType == EAppStore.PlayStation)
            {
                displayType = EActionContextDisplayType.Keyboard;
            }
            else
            {
                displayType = EActionContextDisplayType.Touch;
            }
            ActionContextDisplay = new ActionContextDisplay(PixGame.Instance.DefaultFont, PixColor.Yellow, PixColor.White, displayType);
            mainDock.Children.Add(ActionContextDisplay);

            if (PixGame.SupportsTouch)
            {
                // The button's name is the same input name that Update checks with WasClicked to
                // open the pause menu.
                mainDock.Children.Add(menuButton = new TextTouchButton("ShowPauseMenu", "Menu") { HorizontalAlignment = EHorizontalAlignment.Right, VerticalAlignment = EVerticalAlignment.Top });
            }

            // Left and right arrows are grouped on one side, and the Interact and Item buttons sit
            // in a greedy stack aligned right. Spacing scales with ScalableUI.Scale; at scale 2
            // the text margin is 10 and the horizontal spacing is 6.
            if (PixGame.IsTouchOnly)
            {
                float arrowImageSize = PixGame.PixelScale * 16;
                float arrowImageScale = ScalableUI.Scale;
                float arrowMargin = arrowImageScale * 5;
                float horizontalSpacing = arrowImageScale * 3;
                inputButtonDock = new Dock()
                {
                    BackgroundColor = PixColor.Black,
                    HorizontalAlignment = EHorizontalAlignment.Centered,
                    VerticalAlignment = EVerticalAlignment.Bottom,
                    Children = new List<UIElement>{
                        new HorizontalStack()
                        {
                            VerticalAlignment = EVerticalAlignment.Centered,
                            Children = new List<UIElement>()
                            {
                                new ArrowTouchButton("Left")
                                {
                                    Child = new ImageElement()
                                    {
                                        Image = PixGame.Instance.GetImage("ArrowLeft"),
                                        Scale = arrowImageScale,
                                        HorizontalAlignment = EHorizontalAlignment.Stretch,
                                        VerticalAlignment = EVerticalAlignment.Stretch,
                                        HorizontalPadding = horizontalSpacing
                                    },
                                    VerticalAlignment = EVerticalAlignment.Centered,
                                },
                                new ArrowTouchButton("Right"){
                                    Child = new ImageElement()
                                    {
                                        Image = PixGame.Instance.GetImage("ArrowRight"),
                                        Scale = arrowImageScale,
                                        HorizontalAlignment = EHorizontalAlignment.Stretch,
                                        VerticalAlignment = EVerticalAlignment.Stretch,
                                        HorizontalPadding = horizontalSpacing
                                    },
                                    VerticalAlignment = EVerticalAlignment.Centered,
                                },
                            },
                        },
                        new HorizontalStack()
                        {
                            VerticalAlignment = EVerticalAlignment.Centered,
                            HorizontalAlignment = EHorizontalAlignment.Right,
                            Greedy = true,
                            Children = new List<UIElement>()
                            {
                                new TextTouchButton("Interact")
                                {
                                    VerticalAlignment = EVerticalAlignment.Centered,
                                    TextVerticalPadding = arrowMargin,
                                    TextHorizontalPadding = horizontalSpacing,
                                },
                                new TextTouchButton("Item")
                                {
                                    HorizontalPadding = horizontalSpacing,
                                    VerticalAlignment = EVerticalAlignment.Centered,
                                    TextVerticalPadding = arrowMargin,
                                    TextHorizontalPadding = horizontalSpacing,
                                },
                            },
                        },
                    },
                };
                inputButtonDock.Visible = true;
                // The measured height of this dock later becomes BottomLetterbox in UpdateCamera,
                // which raises the camera target by that amount.
                stack.Children.Add(inputButtonDock);
            }

            GameTouchArea gameTouchArea = new GameTouchArea();
            gameTouchArea.HorizontalAlignment = EHorizontalAlignment.Centered;
            gameTouchArea.VerticalAlignment = EVerticalAlignment.Centered;
            mainDock.Children.Add(gameTouchArea);

            if (BottomLetterbox > 0)
            {
                UIElement bottomLetterbox = new UIElement();
                bottomLetterbox.HorizontalAlignment = EHorizontalAlignment.Centered;
                bottomLetterbox.VerticalAlignment = EVerticalAlignment.Bottom;
                bottomLetterbox.Height = TopLetterbox;
                bottomLetterbox.BackgroundColor = PixColor.Black;
                stack.Children.Add(bottomLetterbox);
            }

            mainDock.Children.Add(new TouchButton("Interrupt") { HorizontalAlignment = EHorizontalAlignment.Centered, VerticalAlignment = EVerticalAlignment.Centered });


            // The fade is created here, but it only joins a scene in Start, once a scene exists.
            screenFade = new ScreenFade(PixColor.Black, 0.01f);
            screenFade.FadeIn(0);
        }

        /// <summary>
        /// Creates and pushes a new scene on every start. Rooms are added to it later by SetRoom,
        /// so calling SetRoom before this would use a null scene.
        /// </summary>
        public override void Start()
        {
            base.Start();
            scene = new PixPixelScene();
            PixGame.Instance.PushScene(scene);
            scene.AddObject(screenFade, true);
        }

        /// <summary>
        /// Pops the scene and forgets every room and zone. Rooms must be registered again before
        /// the next SetRoom.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            PixGame.Instance.PopScene();
            scene.RemoveAllObjects();
            scene = null;
            rooms.Clear();
            zones.Clear();
            currentRoom = null;
        }

        public void FadeIn(float seconds)
        {
            screenFade.FadeIn(seconds);
        }

        public void FadeOut(float seconds)
        {
            screenFade.FadeOut(seconds);
        }

        /// <summary>
        /// Creates the zone list the first time a zone name is seen. room.Zone must not be null,
        /// because a null dictionary key throws ArgumentNullException.
        /// </summary>
        protected void AddRoom(string name, Room room)
        {
            rooms[name] = room;
            if (!zones.ContainsKey(room.Zone))
            {
                zones[room.Zone] = new List<Room>();
            }
            zones[room.Zone].Add(room);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name.
        /// </summary>
        public Room GetRoom(string name)
        {
            return rooms[name];
        }

        protected void AddSideDoor(SideDoor door, Room leftRoom, Room rightRoom)
        {
            AddSideDoor(door, leftRoom, rightRoom, 0, 0);
        }
        /// <summary>
        /// Puts the door at the right edge of leftRoom, one scaled pixel past EndX, with its bottom
        /// on the front floor line. With EndX 400, width 16 and PixelScale 2, X is 386 plus
        /// xOffset. Only leftRoom holds the door as an object; rightRoom just records it as its
        /// left exit.
        /// </summary>
        protected void AddSideDoor(SideDoor door, Room leftRoom, Room rightRoom, float xOffset, float yOffset)
        {
            door.X = leftRoom.EndX - door.Width + PixGame.PixelScale + xOffset;
            door.Y = leftRoom.FloorFront + yOffset - door.Height;

            leftRoom.AddRightExit(door);
            leftRoom.AddObject(door);
            rightRoom.AddLeftExit(door);

        }

        /// <summary>
        /// The outside door is added at the line FloorBack + yOffset. Its DoorEntityYOffset is the
        /// distance from that line down to FloorMid, and Transport adds it when placing an entity
        /// that arrives through this door. The inside door sits at the interior's left edge. It
        /// places arriving entities two scaled pixels right and one up, and the interior's
        /// StartMoveX is moved two scaled pixels in. Both doors transport instantly and are linked
        /// to each other.
        /// </summary>
        protected void AddDoorToInterior(Room outsideRoom, Door outsideDoor, float xOffset, float yOffset, Room insideRoom, Door insideDoor)
        {
            outsideDoor.InstantTransport = true;
            outsideDoor.X = outsideRoom.StartX + xOffset;
            outsideDoor.DoorEntityYOffset = outsideRoom.FloorMid - outsideRoom.FloorBack - yOffset;
            outsideRoom.AddObject(outsideDoor, outsideRoom.FloorBack + yOffset);

            insideDoor.InstantTransport = true;
            insideDoor.Depth = 0.2f;
            insideDoor.X = insideRoom.StartX;
            insideDoor.DoorEntityYOffset = PixGame.PixelScale * -1;
            insideDoor.DoorEntityXOffset = PixGame.PixelScale * 2;
            insideRoom.StartMoveX = insideRoom.StartX + PixGame.PixelScale * 2;
            insideRoom.AddObject(insideDoor, insideRoom.FloorFront);

            outsideDoor.OtherDoor = insideDoor;
            insideDoor.OtherDoor = outsideDoor;
        }

        /// <summary>
        /// Same as AddDoorToInterior, except the inside door is flush with the interior's right
        /// edge (EndX - Width) and arriving entities are shifted four scaled pixels left.
        /// StartMoveX is still measured from the left edge.
        /// </summary>
        protected void AddDoorToInteriorRight(Room outsideRoom, Door outsideDoor, float xOffset, float yOffset, Room insideRoom, Door insideDoor)
        {
            outsideDoor.InstantTransport = true;
            outsideDoor.X = outsideRoom.StartX + xOffset;
            outsideDoor.DoorEntityYOffset = outsideRoom.FloorMid - outsideRoom.FloorBack - yOffset;
            outsideRoom.AddObject(outsideDoor, outsideRoom.FloorBack + yOffset);

            insideDoor.InstantTransport = true;
            insideDoor.Depth = 0.7f;
            insideDoor.X = insideRoom.EndX - insideDoor.Width;
            insideDoor.DoorEntityYOffset = PixGame.PixelScale * -1;
            insideDoor.DoorEntityXOffset = -PixGame.PixelScale * 4;
            insideRoom.StartMoveX = insideRoom.StartX + PixGame.PixelScale * 2;
            insideRoom.AddObject(insideDoor, insideRoom.FloorFront);

            outsideDoor.OtherDoor = insideDoor;
            insideDoor.OtherDoor = outsideDoor;
        }

        /// <summary>
        /// Transport is instant exactly when the two rooms are in different zones; in that case
        /// SetRoom also swaps which zone's rooms are in the scene. Both doors share the same sound
        /// and are placed by the same formula relative to their own room.
        /// </summary>
        protected void AddDoor(Room room1, Door door1, float room1XOffset, float room1YOffset,
                               Room room2, Door door2, float room2XOffset, float room2YOffset,
                               string sound)
        {
            bool instant = room1.Zone != room2.Zone;
            door1.DoorSound = sound;
            door1.InstantTransport = instant;
            door1.DoorEntityYOffset = room1.FloorMid - room1.FloorBack - room1YOffset;
            door1.X = room1.StartX + room1XOffset;
            room1.AddObject(door1, room1.FloorBack + room1YOffset);

            door2.DoorSound = sound;
            door2.InstantTransport = instant;
            door2.DoorEntityYOffset = room2.FloorMid - room2.FloorBack - room2YOffset;
            door2.X = room2.StartX + room2XOffset;
            room2.AddObject(door2, room2.FloorBack + room2YOffset);


            door1.OtherDoor = door2;
            door2.OtherDoor = door1;
        }

        /// <summary>
        /// Mirrors the x position. With RoomWidth 320, xOffset 40 and a door width of 16, door2
        /// goes at 264, so a door 40 from the left edge of room1 pairs with one 40 from the right
        /// edge of room2.
        /// </summary>
        protected void AddDoorToFlipside(Room room1, Door door1, float xOffset, float yOffset, Room room2, Door door2, string sound)
        {
            AddDoor(room1, door1, xOffset, yOffset, room2, door2, Room.RoomWidth - xOffset - door2.Width, yOffset, sound);
        }

        /// <summary>
        /// Returns null when the entity has no room; otherwise it tests the entity's RoomXCenter
        /// and MidY against the rooms in its own zone.
        /// </summary>
        public Room GetContainingRoom(RoomObject entity)
        {
			if (entity.Room == null) return null;
            return GetContainingRoom(entity.Room.Zone, entity.RoomXCenter, entity.MidY);
        }

        /// <summary>
        /// Bounds are inclusive at the start and exclusive at the end, so a point on a shared edge
        /// belongs to the following room. The first match in registration order wins, and the
        /// result is null when no room matches. An unknown zone throws.
        /// </summary>
        public Room GetContainingRoom(string zone, float x, float y)
        {
            foreach (Room room in zones[zone])
            {
                if (x >= room.StartX && x < room.EndX && y >= room.StartY && y < room.EndY)
                {
                    return room;
                }
            }
            return null;
        }

        public void SetRoom(string roomName)
        {
            SetRoom(GetRoom(roomName));
        }

        /// <summary>
        /// A null room or the current room does nothing. On the first call, or when the zone
        /// changes, the old zone's particles and rooms are removed and the new zone's rooms are
        /// added. The old room is then stopped before the new one takes over the background color
        /// and starts.
        /// </summary>
        public void SetRoom(Room room)
        {
            if (room != null)
            {
                if (currentRoom != room)
                {
                    if (currentRoom == null || room.Zone != currentRoom.Zone)
                    {
                        if (currentRoom != null)
                        {
                            PixelParticleSystem.Clear();
                            foreach (var zoneRoom in zones[currentRoom.Zone])
                            {
                                scene.RemoveObject(zoneRoom);
                            }
                        }
                        foreach (var zoneRoom in zones[room.Zone])
                        {
                            scene.AddObject(zoneRoom);
                        }
                    }
                    if (currentRoom != null)
                    {
                        currentRoom.Stop();
                    }
                    currentRoom = room;
                    PixGame.Instance.BackgroundColor = currentRoom.BackgroundColor;
                    currentRoom.Start();
                }
            }
        }

        public void SetActionContext(string interactText, string itemText)
        {
            ActionContextDisplay.SetText(interactText, itemText);
        }

        /// <summary>
        /// Works out a camera target from the focus entity. The camera jumps when an instant move
        /// was requested or the bottom letterbox changed; otherwise it eases toward the target.
        /// </summary>
        public void UpdateCamera()
        {
            if (PixGame.IsTouchOnly)
            {
                // Zero when the control dock is missing or hidden.
                BottomLetterbox = inputButtonDock != null && inputButtonDock.Visible ? inputButtonDock.ContentLayout.Height : 0;
            }
            if (lastBottomLetterbox != BottomLetterbox)
            {
                MoveCameraInstantly = true;
            }
            lastBottomLetterbox = BottomLetterbox;
            if (MoveCameraInstantly && CameraFocusEntity != null)
            {
                // On an instant move the focus entity's Room is recalculated from its position,
                // for example after a door has teleported it.
                CameraFocusEntity.Room = GetContainingRoom(CameraFocusEntity);
            }

            // Centering on the entity does not read Room, so it works even when the entity has no
            // room.
            if (CameraFocusEntity != null && (CameraFocusEntity.Room != null || CenterCameraOnEntity))
            {
                float newCameraX, newCameraY;

                if (CenterCameraOnEntity)
                {
                    newCameraX = CameraFocusEntity.MidX - PixGame.Instance.ScreenWidth / 2;
                    newCameraY = CameraFocusEntity.MidY - PixGame.Instance.ScreenHeight / 2;
                }
                else
                {
                    newCameraX = CameraFocusEntity.MidX - PixGame.Instance.ScreenWidth / 2;
                    // Puts the room's FloorMid at ScreenHeight - BottomLetterbox - FloorMidOffset
                    // pixels from the top of the view, shifted by CameraYOffset. With FloorMid
                    // 500, height 480, letterbox 40, offset 100 and CameraYOffset 0, the camera Y
                    // is 160.
                    newCameraY = CameraFocusEntity.Room.FloorMid - (PixGame.Instance.ScreenHeight - BottomLetterbox - CameraFocusEntity.Room.FloorMidOffset) + CameraFocusEntity.Room.CameraYOffset;

                    // A room narrower than the screen is centered. For example, RoomWidth 320 on a
                    // 480 px screen with StartX 0 gives -80.
                    if (Room.RoomWidth < PixGame.Instance.ScreenWidth)
                    {
                        newCameraX = CameraFocusEntity.Room.StartX + Room.RoomWidth / 2 - PixGame.Instance.ScreenWidth / 2;
                    }
                    else
                    {
                        // A wider room follows the entity, but the view is clamped so it never
                        // extends more than ten scaled pixels past either room edge.
                        float extraCameraX = PixGame.PixelScale * 10;
                        if (newCameraX + PixGame.Instance.ScreenWidth > CameraFocusEntity.Room.EndX + extraCameraX)
                        {
                            newCameraX = CameraFocusEntity.Room.EndX + extraCameraX - PixGame.Instance.ScreenWidth;
                        }
                        else if (newCameraX < CameraFocusEntity.Room.StartX - extraCameraX)
                        {
                            newCameraX = CameraFocusEntity.Room.StartX - extraCameraX;
                        }
                    }
                }

                // The instant flag is cleared after one use. Easing closes 5% of the x gap and 10%
                // of the y gap on each call, regardless of elapsed time, and snaps once the gap is
                // under a pixel so it settles.
                if (MoveCameraInstantly)
                {
                    MoveCameraInstantly = false;
                    scene.CameraX = newCameraX;
                    scene.CameraY = newCameraY;
                }
                else
                {
                    if (Math.Abs(scene.CameraX - newCameraX) < 1)
                    {
                        scene.CameraX = newCameraX;
                    }
                    else
                    {
                        scene.CameraX = PixUtil.Lerp(scene.CameraX, newCameraX, .05f);
                    }
                    if (Math.Abs(scene.CameraY - newCameraY) < 1)
                    {
                        scene.CameraY = newCameraY;
                    }
                    else
                    {
                        scene.CameraY = PixUtil.Lerp(scene.CameraY, newCameraY, .1f);
                    }
                }
            }
        }

        /// <summary>
        /// SetRoom runs before UpdateCamera, so a room change from the focus entity is applied
        /// before the camera uses that room.
        /// </summary>
        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);
            if (PixGame.InputManager.WasClicked("ShowPauseMenu"))
            {
                PixGame.Instance.PlaySound("MenuSelect");
                AdventureGame.Instance.ShowPauseMenu();
            }
            if (CameraFocusEntity != null)
            {
                SetRoom(CameraFocusEntity.Room);
            }
            UpdateCamera();
            PixelParticleSystem.Update(secondsElapsed);
        }
        public override void DrawImages()
        {
            // Particles are drawn after the base images, so they appear on top.
            base.DrawImages();
            PixelParticleSystem.Draw();
        }
    }
}

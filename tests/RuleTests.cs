/*
 * Checks the rules behind the features, each time on a fresh game from TestGame.Play. It covers
 * room lookup by zone and position, side-door exits, container limits, action strings and
 * articles, path finding between zones, door kinds and camera limits. It also covers restart with
 * and without saving, link and purchase paths, input-dependent HUD and help text, rolling items
 * and speech bubble placement. The tests drive input with Press, Hold and PutPlayer, advance time
 * with Frames or Seconds, and read world state, drawn texts and the Out log.
 */
using System;
using System.Linq;
using PixelEngine;
using Xunit;

namespace AdventureLib.Tests
{
    /// <summary>The rules, branches and error paths that the features rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void GetContainingRoomHoldsARoomsStartEdgesButNotItsEndEdges()
        {
            var world = TestGame.Play().World;

            // Rooms tile each zone in cells of RoomWidth by RoomHeight that include their start
            // edges and exclude their end edges. (0, 0) and (RoomWidth-0.5, RoomHeight-0.5) fall
            // in A, x = RoomWidth falls in B, and a negative x or y = RoomHeight falls in no room.
            // The same x in the cellar zone gives C.
            Assert.Same(world.A, world.GetContainingRoom("House", 0, 0));
            Assert.Same(world.A, world.GetContainingRoom("House", Room.RoomWidth - 0.5f, Room.RoomHeight - 0.5f));
            Assert.Same(world.B, world.GetContainingRoom("House", Room.RoomWidth, 0));
            Assert.Same(world.C, world.GetContainingRoom("Cellar", Room.RoomWidth, 0));
            Assert.Null(world.GetContainingRoom("House", -0.5f, 0));
            Assert.Null(world.GetContainingRoom("House", 0, Room.RoomHeight));
        }

        [Fact]
        public void ASideDoorLeavesAnExitForWalkersWhileOpenableAndForItemsOnlyWhileOpen()
        {
            var world = TestGame.Play().World;
            var door = world.Side;

            // While closed but openable, the side door still counts as an exit for walkers on both
            // sides, but objects cannot pass either way.
            Assert.False(world.A.HasLeftExit);
            Assert.True(world.A.HasRightExit);
            Assert.True(world.B.HasLeftExit);
            Assert.False(world.A.HasObjectRight());
            Assert.False(world.B.HasObjectLeft());

            // Clearing OpenableFromLeft removes only A's right exit; B's left exit stays. Opening
            // the door restores A's exit and lets objects pass both ways.
            door.OpenableFromLeft = false;
            Assert.False(world.A.HasRightExit);
            Assert.True(world.B.HasLeftExit);

            door.Open = true;
            Assert.True(world.A.HasRightExit);
            Assert.True(world.A.HasObjectRight());
            Assert.True(world.B.HasObjectLeft());
        }

        [Fact]
        public void AddItemRefusesAFullTooBigOrClosedContainerUnlessForcedIntoAClosedOne()
        {
            var game = TestGame.Play();
            var world = game.World;

            // A "Big" item does not fit the shelf: AddItem returns false, draws the refusal and
            // leaves the shelf empty.
            Assert.False(world.Shelf.AddItem(new InventoryItem("Big") { Name = "Crate" }, false));
            game.Frames(1);
            Assert.Contains("That won't fit!", game.DrawnTexts);
            Assert.Null(world.Shelf.Item);

            var coin = new InventoryItem("Key") { Name = "Coin" };
            // Once holding an item, the shelf refuses a second one even when forced.
            Assert.True(world.Shelf.AddItem(coin, false));
            Assert.Same(world.Shelf, coin.Container);
            Assert.False(world.Shelf.AddItem(new InventoryItem("Key"), true));

            // With the key taken out by force, the closed box refuses an unforced add but accepts
            // a forced one. The ring then belongs to the box and is in no scene.
            Assert.True(world.Box.RemoveItem(world.Key, true));
            var ring = new InventoryItem("Key") { Name = "Ring" };
            Assert.False(world.Box.AddItem(ring, false));
            Assert.Null(world.Box.Item);
            Assert.True(world.Box.AddItem(ring, true));
            Assert.Same(world.Box, ring.Container);
            Assert.Null(ring.Scene);
        }

        [Fact]
        public void ActionStringsFallBackToLookingAndArticlesFollowTheName()
        {
            var world = TestGame.Play().World;
            var thing = new InteractableEntity("Sign") { Name = "Statue" };

            // Without a LookAtString there is no action. With one, the action falls back to "Look
            // at" plus the name, and an explicitly set ActionString takes precedence.
            Assert.Null(thing.ActionString);
            thing.LookAtString = "Cold stone.";
            Assert.Equal("Look at Statue", thing.ActionString);
            thing.ActionString = "Touch Statue";
            Assert.Equal("Touch Statue", thing.ActionString);

            // The article is chosen from the name: "umbrella" gives "an" and "Key" gives "a". A
            // closed box offers Open and no item text for the key; once open it offers Close, as
            // an open side door does.
            Assert.Equal("an", new InventoryItem() { Name = "umbrella" }.IndefiniteArticle);
            Assert.Equal("a", new InventoryItem() { Name = "Key" }.IndefiniteArticle);
            Assert.Equal("Open Box", world.Box.ActionString);
            Assert.Null(world.Box.GetItemInteractText(world.Key));
            world.Box.Open = true;
            Assert.Equal("Close Box", world.Box.ActionString);
            Assert.Equal("Close Door", new SideDoor() { Open = true }.ActionString);
        }

        [Fact]
        public void ACharacterFindsATargetInAnotherZoneThroughASideExitAndADoorOnlyOnceItCanOpenIt()
        {
            var game = TestGame.Play();
            var world = game.World;
            // The player waits in cellar room C while the cat starts in B. While the door is
            // locked, the cat does not reach C within 15 s and stays in FindObject. After
            // unlocking, it reaches C within 30 s and turns to FollowAndTalk.
            game.Player.Room = world.C;
            game.PutPlayer(world.C.StartX + 300);
            var cat = world.AddCat(world.B, world.B.StartX + 900);

            cat.Activate();
            game.Seconds(15);
            Assert.NotSame(world.C, cat.Room);
            Assert.Equal(EActorBehavior.FindObject, cat.Behavior);

            world.Locked.Locked = false;
            game.Seconds(30);
            Assert.Same(world.C, cat.Room);
            Assert.Equal(EActorBehavior.FollowAndTalk, cat.Behavior);

            // A door whose far side lies further from the target than a side exit is not taken.
            game = TestGame.Play();
            world = game.World;
            // A door pair joins B at 1000 with A at 0. The cat, starting at B's StartX+300, is
            // sent after the shelf in A, must arrive there and must run its callback.
            world.AddDoorBetween(world.B, new Door(), 1000, world.A, new Door(), 0);
            cat = world.AddCat(world.B, world.B.StartX + 300);
            bool found = false;
            cat.StartFindObject(world.Shelf, () => found = true);
            game.Seconds(20);
            Assert.True(found);
            Assert.Same(world.A, cat.Room);
        }

        [Fact]
        public void InteriorAndFlipsideDoorsLeadIntoTheOtherRoomAndBack()
        {
            // JoinInside is run with each kind value 0, 1 and 2. For each, Interact at the outside
            // door enters the inside room by both CurrentRoom and position lookup, and a second
            // Interact returns to A.
            for (int kind = 0; kind < 3; kind++)
            {
                var game = TestGame.Play();
                var world = game.World;
                var outside = new Door();
                Room inside = world.JoinInside(outside, new Door(), kind);

                game.PutPlayer(outside.X);
                game.Press("Interact");
                Assert.Same(inside, world.CurrentRoom);
                Assert.Same(inside, world.GetContainingRoom(game.Player));

                game.Press("Interact");
                Assert.Same(world.A, world.CurrentRoom);
                Assert.Same(world.A, world.GetContainingRoom(game.Player));
            }
        }

        [Fact]
        public void TheCameraCentresOnThePlayerButStopsShortOfTheRoomsEnds()
        {
            var game = TestGame.Play();
            var world = game.World;
            // extra is the margin the camera keeps beyond a room's ends. settle turns on instant
            // camera movement before a single frame, so the checks see the camera's target
            // position.
            float extra = 10 * PixGame.PixelScale;
            Action settle = () => { world.MoveCameraInstantly = true; game.Frames(1); };

            // At X 0 the camera stops at StartX - extra. Vertically it places FloorMid
            // FloorMidOffset above the screen's bottom edge.
            game.PutPlayer(0);
            settle();
            Assert.Equal(world.A.StartX - extra, game.CameraX);
            Assert.Equal(world.A.FloorMid - (game.ScreenHeight - world.A.FloorMidOffset), game.CameraY);

            // Mid-room the camera centres on the player; at the right end of B it stops at EndX +
            // extra - ScreenWidth.
            game.PutPlayer(700);
            settle();
            Assert.Equal(game.Player.MidX - game.ScreenWidth / 2, game.CameraX);

            game.Player.Room = world.B;
            game.PutPlayer(world.B.EndX - game.Player.Width);
            settle();
            Assert.Equal(world.B.EndX + extra - game.ScreenWidth, game.CameraX);

            // With CenterCameraOnEntity on, the camera also centres vertically. A frame with no
            // focus entity must run without error before the player is made the focus again.
            world.CenterCameraOnEntity = true;
            world.CameraFocusEntity = null;
            game.Frames(1);
            world.CameraFocusEntity = game.Player;
            settle();
            Assert.Equal(game.Player.MidY - game.ScreenHeight / 2, game.CameraY);
        }

        [Fact]
        public void AnUnlockedDoorStaysUnlockedOnRestartUnlessTheGameSavesAndSoDeletesTheSave()
        {
            // The test runs once without and once with saving, each time unlocking with the key
            // and then restarting. Without saving, no warning is drawn and the door stays
            // unlocked. With saving, the warning shows and the new world has the door locked
            // again.
            foreach (bool canSave in new[] { false, true })
            {
                var game = TestGame.Play(canSave: canSave);
                game.Player.Item = game.World.Key;
                game.PutPlayer(150);
                game.Press("Item");
                Assert.False(game.World.Locked.Locked);

                game.Press("ShowPauseMenu");
                game.Press("Restart");
                Assert.Equal(canSave, game.DrawnTexts.Any(text => text.StartsWith("This will overwrite your current progress.")));
                game.Press("PurchaseGame");
                Assert.Equal(canSave, game.World.Locked.Locked);
            }
        }

        [Fact]
        public void WhereUrlsCannotOpenTheAboutDialogOffersNoWebsiteAndItsLogosOpenNothing()
        {
            var game = TestGame.Play();
            // CanOpenURLs is a static switch on AppStore. With it off, the About dialog drops its
            // website entry and neither logo writes a url line.
            AppStore.CanOpenURLs = false;
            game.Press("ShowPauseMenu");
            game.Press("About");
            Assert.DoesNotContain("Visit Our Website", game.DrawnTexts);

            game.Press("Facebook");
            game.Press("Triangle");
            Assert.DoesNotContain("url:", game.Out.ToString());
        }

        [Fact]
        public void APurchaseNobodyAskedForHidesTheOfferWithoutThanks()
        {
            var game = TestGame.Play();
            game.Press("ShowPauseMenu");

            // A GamePurchased with no prior request still hides the offer but draws no thank-you.
            game.GamePurchased();
            game.Frames(1);
            Assert.DoesNotContain("Purchase Full Game", game.DrawnTexts);
            Assert.DoesNotContain(game.DrawnTexts, text => text.StartsWith("Thank you"));
        }

        [Fact]
        public void TheHudAndHowToPlayFollowTheKindOfInput()
        {
            // titleSafe sets a top letterbox of 5% of the screen height. Keyboard play draws the
            // "[x] " hint and the keyboard help text. Controller play draws the action without a
            // key hint, and its help mentions touch and thumbstick. Touch-only play with the Other
            // store draws an "[Interact] " label and an Item label, and its help starts with the
            // goal and the arrow-button line.
            var keyboard = TestGame.Play(titleSafe: true);
            Assert.Equal(keyboard.ScreenHeight * 0.05f, keyboard.World.TopLetterbox);
            keyboard.PutPlayer(520);
            Assert.Contains("[x] ", keyboard.DrawnTexts);
            keyboard.Press("ShowPauseMenu");
            keyboard.Press("How to Play");
            Assert.Contains("[x]", keyboard.DrawnTexts);
            Assert.Contains("Use the directional controls to move left and right.", keyboard.DrawnTexts);

            var gamepad = TestGame.Play(supportsTouch: true, controller: true);
            gamepad.PutPlayer(520);
            Assert.Contains("Look at Sign", gamepad.DrawnTexts);
            Assert.DoesNotContain("[x] ", gamepad.DrawnTexts);
            gamepad.Press("ShowPauseMenu");
            gamepad.Press("How to Play");
            Assert.DoesNotContain("[x]", gamepad.DrawnTexts);
            Assert.Contains("Move with the touch screen or thumbstick.", gamepad.DrawnTexts);

            var touch = TestGame.Play(supportsTouch: true, touchOnly: true, store: EAppStore.Other);
            touch.PutPlayer(520);
            Assert.Contains("[Interact] ", touch.DrawnTexts);
            Assert.Contains("Item", touch.DrawnTexts);
            touch.Press("ShowPauseMenu");
            touch.Press("How to Play");
            Assert.Contains(touch.DrawnTexts, text => text.StartsWith("Find the cellar.") && text.Contains("- Hold the arrow buttons to move."));
        }

        [Fact]
        public void ADroppedItemStopsAtAWallAndStaysWithTheRoomItRollsInto()
        {
            var game = TestGame.Play();
            var world = game.World;
            var ball = world.Ball;
            // The ball is taken at 620 and dropped after walking left; it stops at A's StartMoveX
            // with DX 0.
            game.PutPlayer(620);
            game.Press("Item");

            game.Hold("Left", 4);
            game.Press("Item");
            game.Seconds(2);
            Assert.Equal(world.A.StartMoveX, ball.X);
            Assert.Equal(0, ball.DX);

            // With the side door open, a drop thrown from 1050 while walking right rolls into B,
            // and the ball then belongs to B. In C, at the ball's X, no take prompt is drawn.
            world.Side.Open = true;
            game.PutPlayer(0);
            game.Press("Item");
            game.PutPlayer(1050);
            PixGame.InputManager.Hold("Right");
            game.Frames(20);
            game.Press("Item");
            PixGame.InputManager.Release("Right");
            game.Seconds(3);
            Assert.Same(world.B, ball.Room);

            world.Locked.Locked = false;
            game.PutPlayer(150);
            game.Press("Interact");
            game.PutPlayer(ball.X);
            Assert.Same(world.C, game.Player.Room);
            Assert.DoesNotContain("Take Ball", game.DrawnTexts);
        }

        [Fact]
        public void ASpeechBubbleStaysInsideTheView()
        {
            // With the player at 0 and the camera at the room's left limit, a long bubble would
            // start off screen, so its text is clamped to CameraX plus 2 pixel-scale units.
            var game = TestGame.Play();
            game.PutPlayer(0);
            game.World.MoveCameraInstantly = true;
            game.Player.SayText("A long remark that would start left of the screen.");
            game.Frames(1);
            Assert.Equal(game.CameraX + 2 * PixGame.PixelScale, game.Player.TextBubble.Text.X);
        }
    }
}

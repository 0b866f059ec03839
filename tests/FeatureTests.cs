/*
 * Drives each player-facing feature end to end on a fresh game from TestGame.Play, which can be
 * started with touch support. Each test feeds input through Press, Hold, Touch, Gesture or the
 * shared PixGame.InputManager, advances time with Frames or Seconds, and then checks several
 * things: world state, the camera, the texts drawn and the lines written to Out for sounds, store
 * calls and links. The world provides rooms A and B in the house zone and C in the cellar zone,
 * plus fixed props such as the sign, side door, locked door, key, ball, box, shelf and stairs.
 * PutPlayer X values such as 150, 520 and 620 stand the player beside the locked door, the sign
 * and the ball.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using PixelEngine;
using Xunit;

namespace AdventureLib.Tests
{
    /// <summary>One test for each feature, each started as a player or a game starts it.</summary>
    public class FeatureTests
    {
        [Fact]
        public void StartingAGameBuildsTheHudPutsTheStartingZoneInTheSceneAndFollowsThePlayer()
        {
            // With touch support the HUD draws a "Menu" label. Only the starting zone's shelf is
            // in a scene, while the cellar's back door is not. The camera starts 10 pixel-scale
            // units left of room A's StartX, the same end margin that RuleTests checks.
            var game = TestGame.Play(supportsTouch: true);

            Assert.IsType<TestWorld>(game.CurrentGameState);
            Assert.Same(game.World.A, game.World.CurrentRoom);
            Assert.NotNull(game.World.Shelf.Scene);
            Assert.Null(game.World.Back.Scene);
            Assert.Contains("Menu", game.DrawnTexts);
            Assert.Contains("Hello, house.", game.DrawnTexts);
            Assert.Equal(game.World.A.StartX - 10 * PixGame.PixelScale, game.CameraX);

            // FadeOut(0) reaches level 0 at once. FadeIn(1) takes its argument as seconds: after
            // 0.5 s the level must lie between 0.4 and 0.6, about halfway.
            game.World.FadeOut(0);
            Assert.Equal(0, game.World.FadeLevel);
            game.World.FadeIn(1);
            game.Seconds(0.5f);
            Assert.InRange(game.World.FadeLevel, 0.4f, 0.6f);
        }

        [Fact]
        public void WalkingStopsAtTheWallAndGoesThroughAnOpenExitIntoTheNextRoom()
        {
            var game = TestGame.Play();

            // Room A has no left exit, so holding Left clamps the player at StartMoveX, the
            // leftmost walkable X, rather than at the room's StartX.
            game.Hold("Left", 2);
            Assert.Equal(game.World.A.StartMoveX, game.Player.X);

            // Setting Open makes the side door passable. The camera check shows that the screen's
            // centre has moved past room A's end.
            game.World.Side.Open = true;
            game.Hold("Right", 8);
            Assert.Same(game.World.B, game.Player.Room);
            Assert.Same(game.World.B, game.World.CurrentRoom);
            Assert.True(game.CameraX > game.World.A.EndX - game.ScreenWidth / 2);
        }

        [Fact]
        public void TouchPushesTapWalksAndPinchInteractsUnlessThePlayerIsFrozen()
        {
            var game = TestGame.Play(supportsTouch: true);
            var player = game.Player;
            // Screen positions are world positions minus CameraX, so this point lies 200 units
            // right of the player's middle as drawn.
            var right = new Vector2(player.MidX - game.CameraX + 200, 100);

            float start = player.X;
            // A held touch is a StartTouch, then one Press per frame, then an EndTouch, all
            // sharing id 1. Holding it right of the player pushes the player right.
            game.Touch(new PixTouch(EPixTouchState.StartTouch, right, 1));
            for (int i = 0; i < 30; i++)
            {
                game.Touch(new PixTouch(EPixTouchState.Press, right, 1));
                game.Frames(1);
            }
            game.Touch(new PixTouch(EPixTouchState.EndTouch, right, 1));
            Assert.True(player.X > start);

            // A tap on the sign walks the player to it. After 3 s the player's middle must lie
            // between the sign's middle and 10 pixel-scale units to its right.
            game.Gesture(new PixGesture(EPixGestureType.Tap, new Vector2(game.World.Sign.MidX - game.CameraX, 100)));
            game.Seconds(3);
            Assert.InRange(player.MidX, game.World.Sign.MidX, game.World.Sign.MidX + 10 * PixGame.PixelScale);

            // A pinch at the player interacts with the nearest thing, here the sign, so its
            // look-at text is drawn.
            game.Gesture(new PixGesture(EPixGestureType.Pinch, new Vector2(player.MidX - game.CameraX, 100)));
            game.Frames(1);
            Assert.Contains("Keep out of the cellar.", game.DrawnTexts);

            // Once frozen, the player ignores a tap at the far left and stays at the same X for a
            // whole second.
            player.Freeze();
            float frozenAt = player.X;
            game.Gesture(new PixGesture(EPixGestureType.Tap, new Vector2(0, 100)));
            game.Seconds(1);
            Assert.Equal(frozenAt, player.X);
        }

        [Fact]
        public void InteractLooksAtTheNearestThingAndTheActionContextShowsWhatCanBeDone()
        {
            var game = TestGame.Play();

            // At X 520 the sign is nearest, so the action context draws the key hint "[x] " and
            // "Look at Sign". It fades in: alpha is below 1 at first and exactly 1 after 0.3 s.
            game.PutPlayer(520);
            Assert.Contains("[x] ", game.DrawnTexts);
            Assert.Contains("Look at Sign", game.DrawnTexts);
            Assert.True(game.World.ActionContextDisplay.Alpha < 1);
            game.Seconds(0.3f);
            Assert.Equal(1, game.World.ActionContextDisplay.Alpha);

            game.Press("Interact");
            Assert.Contains("Keep out of the cellar.", game.DrawnTexts);

            // At X 1080 nothing is in reach, so the hint is no longer drawn.
            game.PutPlayer(1080);
            Assert.DoesNotContain("[x] ", game.DrawnTexts);
        }

        [Fact]
        public void ADoorTakesThePlayerIntoTheOtherZoneAndStairsToTheOtherFloor()
        {
            var game = TestGame.Play();
            // Unlocking directly skips the key; X 150 is the door into the cellar zone.
            game.World.Locked.Locked = false;

            game.PutPlayer(150);
            game.Press("Interact");
            Assert.Same(game.World.C, game.Player.Room);
            Assert.Same(game.World.C, game.World.CurrentRoom);
            Assert.NotNull(game.World.Back.Scene);
            // Passing through the door logs the door sound. The camera snaps to centre on the
            // player, within one unit, instead of easing towards it.
            Assert.Contains("sound: OpenDoor", game.Out.ToString());
            Assert.Equal(game.Player.MidX - game.ScreenWidth / 2, game.CameraX, 1);
            // The cellar's back door leads to room A, so an entity sent through it ends up there.
            game.World.Back.Interact(game.World.Sign);
            Assert.Same(game.World.A, game.World.Sign.Room);

            var stairs = game.World.Stairs;
            // On the stairs in room B, Interact moves the player to the other floor. The player's
            // new Y sets its feet at the stairs' bottom edge plus UpperYOffset. The last output
            // line shows the door sound at full volume, written with two decimals.
            game.Player.Room = game.World.B;
            game.PutPlayer(stairs.X);
            float lowerY = game.Player.Y;
            game.Press("Interact");
            Assert.Equal(stairs.Y + stairs.Height - game.Player.Height + stairs.UpperYOffset, game.Player.Y);
            Assert.NotEqual(lowerY, game.Player.Y);
            Assert.EndsWith("sound: OpenDoor 1.00", game.Out.ToString().Trim());
        }

        [Fact]
        public void ALockedDoorOpensOnlyAfterTheKeyIsUsedUpOnItAndTheUnlockIsSaved()
        {
            var game = TestGame.Play();
            // With no key, Interact draws the refusal and leaves the player in room A.
            game.PutPlayer(150);

            game.Press("Interact");
            Assert.Contains("It's locked.", game.DrawnTexts);
            Assert.Same(game.World.A, game.Player.Room);

            // Once the key is given, the unlock prompt only appears after a few frames of update.
            // Item then uses up the key, unlocks the door and stores false under "Locked" in the
            // save state.
            game.Player.Item = game.World.Key;
            game.Frames(3);
            Assert.Contains("Unlock Door with Key", game.DrawnTexts);
            game.Press("Item");
            Assert.Null(game.Player.Item);
            Assert.False(game.World.Locked.Locked);
            Assert.False(PixSaveState.GetBool("Locked"));

            game.Press("Interact");
            Assert.Same(game.World.C, game.Player.Room);
        }

        [Fact]
        public void AClosedSideDoorStopsTheWalkerUntilInteractOpensIt()
        {
            var game = TestGame.Play();
            var door = game.World.Side;

            // Walking right from the start stops short of the closed side door, and the door's
            // action prompt is drawn.
            game.Hold("Right", 5);
            Assert.Same(game.World.A, game.Player.Room);
            Assert.True(game.Player.X < door.X);
            Assert.Contains("Open Door", game.DrawnTexts);

            game.Press("Interact");
            Assert.True(door.Open);
            game.Hold("Right", 2);
            Assert.Same(game.World.B, game.Player.Room);

            // Closing the door from just left of it moves the player so that its right edge ends
            // at least 3 pixel-scale units left of the door box's right side.
            game.PutPlayer(door.X - game.Player.Width / 2);
            game.Press("Interact");
            Assert.False(door.Open);
            Assert.True(game.Player.X <= door.BoundingBox.Right - game.Player.Width - 3 * PixGame.PixelScale);

            // With OpenableFromLeft cleared, the same press leaves the door shut and draws the
            // locked reply.
            door.OpenableFromLeft = false;
            game.PutPlayer(door.X - game.Player.Width / 2);
            game.Press("Interact");
            Assert.False(door.Open);
            Assert.Contains("It is locked.", game.DrawnTexts);
        }

        [Fact]
        public void AnItemIsTakenAndDroppedWithTheWalkersMomentumThenFallsAndBounces()
        {
            var game = TestGame.Play();
            var ball = game.World.Ball;

            // Once taken, the ball no longer turns up as an InventoryItem colliding with the
            // player in its scene.
            game.PutPlayer(620);
            Assert.Contains("Take Ball", game.DrawnTexts);
            game.Press("Item");
            Assert.Same(ball, game.Player.Item);
            Assert.Null(ball.Scene.CheckClosestCollision(game.Player, "InventoryItem"));

            game.PutPlayer(game.World.Sign.X - 150);
            Assert.Contains("Drop Ball", game.DrawnTexts);
            // The inputs are held directly so that Item is pressed while Right is still held after
            // 20 frames of walking. The drop passes on the walker's speed, giving a horizontal
            // speed above 15 pixel-scale units and an upward, negative vertical speed.
            PixGame.InputManager.Hold("Right");
            game.Frames(20);
            PixGame.InputManager.Hold("Item");
            game.Frames(1);
            PixGame.InputManager.Release("Right");
            PixGame.InputManager.Release("Item");
            Assert.Null(game.Player.Item);
            Assert.True(ball.DX > 15 * PixGame.PixelScale);
            Assert.True(ball.DY < 0);

            // Three seconds later the ball rests with its bottom on FloorLevel, and a bounce sound
            // has been logged.
            game.Seconds(3);
            Assert.Equal(ball.FloorLevel, ball.Y + ball.Height);
            Assert.Contains("sound: Bounce", game.Out.ToString());
        }

        [Fact]
        public void AnOpenableContainerShowsAndGivesItsItemOnlyWhileOpenAndAShelfHoldsAPlacedItem()
        {
            var game = TestGame.Play();
            var world = game.World;
            game.Player.Room = world.B;
            // The box in room B starts closed with the key inside, so the take prompt is only
            // offered once the box is open.
            game.PutPlayer(world.Box.X);

            Assert.Contains("Open Box", game.DrawnTexts);
            Assert.DoesNotContain("Take Key", game.DrawnTexts);
            game.Press("Interact");
            Assert.True(world.Box.Open);
            game.Frames(2);
            Assert.Contains("Take Key", game.DrawnTexts);
            game.Press("Item");
            Assert.Same(world.Key, game.Player.Item);
            Assert.Null(world.Box.Item);
            game.Frames(2);
            Assert.Contains("Put Key in Box", game.DrawnTexts);
            // Putting the key back and closing the box hides the take prompt again, leaving only
            // "Open Box".
            game.Press("Item");
            Assert.Same(world.Key, world.Box.Item);
            game.Press("Interact");
            game.Frames(2);
            Assert.Contains("Open Box", game.DrawnTexts);
            Assert.DoesNotContain("Take Key", game.DrawnTexts);

            // A spare key built from the "Key" art fits the shelf. The shelf holds it at its top
            // minus the item's height plus ItemYOffset.
            var spare = new InventoryItem("Key") { Name = "Spare Key" };
            game.Player.Item = spare;
            game.Player.Room = world.A;
            game.PutPlayer(world.Shelf.X);
            Assert.Contains("Place Spare Key", game.DrawnTexts);
            game.Press("Item");
            Assert.Same(spare, world.Shelf.Item);
            Assert.Equal(world.Shelf.Y - spare.Height + world.Shelf.ItemYOffset, spare.Y);
            Assert.Null(game.Player.Item);
        }

        [Fact]
        public void SpeechShowsForATimeSetByItsLengthThenRunsItsEndActionAndOthersSpeakOnlyInThePlayersView()
        {
            var game = TestGame.Play();
            game.Seconds(3);
            bool ended = false;

            // An explicit duration of 1 s overrides the length rule. When the text goes away, the
            // end action runs.
            game.Player.SayText("Short words.", 1, () => ended = true);
            game.Frames(1);
            Assert.Contains("Short words.", game.DrawnTexts);
            game.Seconds(1.1f);
            Assert.DoesNotContain("Short words.", game.DrawnTexts);
            Assert.True(ended);

            // With no duration given, a 48-character line must stay between 3.9 and 4.1 seconds.
            game.Player.SayText("A sentence of exactly forty-eight characters....");
            game.Seconds(3.9f);
            Assert.Contains("A sentence of exactly forty-eight characters....", game.DrawnTexts);
            game.Seconds(0.2f);
            Assert.DoesNotContain("A sentence of exactly forty-eight characters....", game.DrawnTexts);

            // BeCustom stops the cat's own behaviour, so only these calls make it speak. Far away
            // in room B it does not start speaking. Moved to the player's X in room A, it does.
            var cat = game.World.AddCat(game.World.B, game.World.B.StartX + 600);
            cat.BeCustom();
            cat.SayText("Out of view.");
            Assert.False(cat.Speaking);
            cat.X = game.Player.X;
            cat.Room = game.World.A;
            cat.SayText("In view.");
            game.Frames(1);
            Assert.Contains("In view.", game.DrawnTexts);
        }

        [Fact]
        public void ACharacterWandersTalksFindsThePlayerThroughASideDoorAndPlaysWithItems()
        {
            var game = TestGame.Play();
            // Left alone for 40 s in room A near the ball, the cat must say each of these lines at
            // some point. They are checked in Seen rather than in the texts of one frame.
            var cat = game.World.AddCat(game.World.A, 700);
            game.Seconds(40);
            Assert.Contains("Meow.", game.Seen);
            Assert.Contains("Cool, a Ball!", game.Seen);
            Assert.Contains("This Ball is boring!", game.Seen);

            var other = game.World.AddCat(game.World.B, game.World.B.StartX + 900);
            // Activate sends the second cat from room B towards the player. Within 20 s it must
            // open the side door, reach room A and switch to FollowAndTalk.
            other.Activate();
            game.Seconds(20);
            Assert.Same(game.World.A, other.Room);
            Assert.Equal(EActorBehavior.FollowAndTalk, other.Behavior);
            Assert.True(game.World.Side.Open);
        }

        [Fact]
        public void ACustomCharacterDoesNothingOfItsOwn()
        {
            var game = TestGame.Play();
            var cat = game.World.AddCat(game.World.A, 700);
            cat.BeCustom();
            game.Seconds(10);
            // A custom cat's X must still equal the 700 it was given, ten seconds later.
            Assert.Equal(700, cat.X);
        }

        [Fact]
        public void ThePauseMenuPausesTheGameAndResumesItOnContinue()
        {
            var game = TestGame.Play();

            // Start opens the pause menu with all seven entries drawn. Game time stops, so holding
            // Right leaves the player's X unchanged.
            game.Press("Start");
            Assert.IsType<PauseMenuState>(game.CurrentGameState);
            foreach (var item in new[] { "Continue", "How to Play", "Restart", "Purchase Full Game", "More Games", "About", "Exit" })
                Assert.Contains(item, game.DrawnTexts);
            float x = game.Player.X;
            game.Hold("Right", 1);
            Assert.Equal(x, game.Player.X);

            game.Press("How to Play");
            Assert.Contains("That's it! Experiment and have fun!", game.DrawnTexts);
            // ContinueOrBack leaves the help page; More Games writes a store line to Out.
            game.Press("ContinueOrBack");
            game.Press("More Games");
            Assert.Contains("store: the developer's page", game.Out.ToString());

            game.Press("Continue");
            Assert.IsType<TestWorld>(game.CurrentGameState);
            game.Hold("Right", 1);
            Assert.True(game.Player.X > x);

            // Losing control also opens the pause menu. In the restart warning, PurchaseGame
            // confirms, and the game builds a new world with a new player.
            game.LostControl();
            Assert.IsType<PauseMenuState>(game.CurrentGameState);
            game.Press("Restart");
            Assert.Contains("This will overwrite your current progress.\nAre you sure you want to restart?", game.DrawnTexts);
            var oldPlayer = game.Player;
            game.Press("PurchaseGame");
            Assert.IsType<TestWorld>(game.CurrentGameState);
            Assert.NotSame(oldPlayer, game.Player);

            game.Press("ShowPauseMenu");
            game.Press("Exit");
            Assert.Contains("Are you sure you want to exit\nthe game?", game.DrawnTexts);
            // The exit confirmation acts on release. With PurchaseGame held for a frame the game
            // has not exited; it exits on the frame after release.
            PixGame.InputManager.Hold("PurchaseGame");
            game.Frames(1);
            Assert.False(game.Exited);
            PixGame.InputManager.Release("PurchaseGame");
            game.Frames(1);
            Assert.True(game.Exited);
        }

        [Fact]
        public void TheAboutDialogOpensTheMakersPages()
        {
            var game = TestGame.Play();
            game.Press("ShowPauseMenu");
            game.Press("About");
            // The About text begins with the game's title line.
            Assert.Contains("Test Game 1.0\n", game.DrawnTexts);

            // The three presses write three url lines, in the order of the presses. The logo input
            // named Triangle opens the website.
            game.Press("Facebook");
            game.Press("Twitter");
            game.Press("Triangle");
            Assert.Equal(new[] { "url: http://facebook.com/brarafensoftware", "url: http://twitter.com/BrarafenSoft", "url: the developer's website" },
                         game.Out.ToString().Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith("url:")));

            game.Press("ContinueOrBack");
            Assert.DoesNotContain("Test Game 1.0\n", game.DrawnTexts);
        }

        [Fact]
        public void AskingToPurchaseStaysInTrialUntilTheStoreReportsThePurchaseThenThanksThePlayer()
        {
            var game = TestGame.Play();
            game.Press("ShowPauseMenu");
            game.Press("Purchase Full Game");
            // Asking the store only logs a request. Until GamePurchased reports payment, trial
            // mode stays on and the offer remains in the menu.
            Assert.Contains("store: purchase asked, not paid", game.Out.ToString());
            Assert.True(game.IsTrialMode);
            Assert.Contains("Purchase Full Game", game.DrawnTexts);

            // A purchase that follows a request hides the offer and draws a thank-you text.
            // RuleTests checks that a purchase with no request draws no thanks.
            game.GamePurchased();
            game.Frames(1);
            Assert.False(game.IsTrialMode);
            Assert.DoesNotContain("Purchase Full Game", game.DrawnTexts);
            Assert.Contains(game.DrawnTexts, text => text.StartsWith("Thank you for your purchase!"));
        }

        [Fact]
        public void TouchControlsReactToTheirButtons()
        {
            var game = TestGame.Play(supportsTouch: true);
            // A D-pad, an arrow button and a logo button are added as world controls.
            var dpad = new DPad();
            var arrow = new ArrowTouchButton("Right");
            var logo = new LogoTouchButton("Facebook", "LogoFacebook", "fb");
            game.World.AddControl(arrow);
            game.World.AddControl(logo);
            game.World.AddControl(dpad);

            // A tap at screen point (10, 10) must register as a click on the Stomp input.
            game.Gesture(new PixGesture(EPixGestureType.Tap, new Vector2(10, 10)));
            game.Frames(1);
            Assert.True(PixGame.InputManager.WasClicked("Stomp"));

            // The D-pad's first child is its left button: it draws at UnpressedAlpha until its
            // input is held, then at 1. The arrow button shows alpha 1 while held and 0.8 after
            // release. The held logo button gets a half-transparent white background.
            var left = (ScalableTouchButton)dpad.Children[0];
            Assert.Equal(ScalableTouchButton.UnpressedAlpha, left.Child.Alpha);
            PixGame.InputManager.Hold("Left");
            PixGame.InputManager.Hold("Right");
            PixGame.InputManager.Hold("Facebook");
            game.Frames(1);
            Assert.Equal(1, left.Child.Alpha);
            Assert.Equal(1, arrow.Alpha);
            Assert.Equal(new PixColor(1, 1, 1, .5f), logo.BackgroundColor);
            PixGame.InputManager.Release("Right");
            game.Frames(1);
            Assert.Equal(.8f, arrow.Alpha);
        }

        [Fact]
        public void ASoundFadesWithDistanceIsSilentInAnotherZoneAndFollowsTheFade()
        {
            var game = TestGame.Play();
            var world = game.World;
            // With the player at the sign, the sign plays at full volume. The stairs in the same
            // zone play at a reduced volume between 0.01 and 0.5, and the back door in the cellar
            // zone plays at 0. Fading the screen out to 0 silences the sign as well.
            game.PutPlayer(world.Sign.X);

            Assert.Equal(1, world.Sign.Volume);
            Assert.InRange(world.Stairs.Volume, 0.01f, 0.5f);
            Assert.Equal(0, world.Back.Volume);
            world.FadeOut(0);
            Assert.Equal(0, world.Sign.Volume);
        }
    }
}

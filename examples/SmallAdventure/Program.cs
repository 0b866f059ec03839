// The host's part, which PlayStation Mobile would run: it makes the game, runs frames at
// 1/60 s, and plays the player from commands read on standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using AdventureLib;
using Microsoft.Xna.Framework;
using PixelEngine;

namespace SmallAdventure
{
    public static class Program
    {
        /// <summary>
        /// Length of one simulated frame, so one second of play is 60 frames.
        /// </summary>
        private const float FrameSeconds = 1 / 60f;

        /// <summary>
        /// Runs max(1, round(seconds / FrameSeconds)) frames, stopping early once the game exits;
        /// for example, 0.5 s gives 30 frames, and 0 or a negative time still runs one frame.
        /// </summary>
        private static void Run(PixGame game, float seconds)
        {
            for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds / FrameSeconds)) && !game.Exited; frame++)
                game.RunFrame(FrameSeconds);
        }

        public static void Main()
        {
            var game = new SmallGame();
            // Seeding before Initialize makes random choices repeat, so the same input lines give
            // the same output.
            PixGame.Random.Seed(1);
            game.Initialize();
            game.LoadContent();
            var input = PixGameBase.InputManager;

            string line;
            while (!game.Exited && (line = Console.ReadLine()) != null)
            {
                // Splits at the first space only, so "press Use item" gives the command "press"
                // and the argument "Use item".
                var words = line.Trim().Split(' ', 2);
                var argument = words.Length > 1 ? words[1].Trim() : "";
                float number;
                // If parsing fails, number is left at 0, so "left" with no time moves for a single
                // frame.
                float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                switch (words[0])
                {
                    case "":
                        continue;
                    case "left":
                    case "right":
                        string direction = words[0] == "left" ? "Left" : "Right";
                        input.Hold(direction);
                        Run(game, number);
                        // Releasing and then running one more frame lets the game see the key go
                        // up before the next command starts.
                        input.Release(direction);
                        Run(game, 0);
                        break;
                    case "wait":
                        Run(game, number);
                        break;
                    case "press":
                        input.Hold(argument);
                        Run(game, 0);
                        input.Release(argument);
                        Run(game, 0);
                        break;
                    case "tap":
                        // The tap lands at x = number and y = 0 in screen coordinates.
                        game.Gesture(new PixGesture(EPixGestureType.Tap, new Vector2(number, 0)));
                        Run(game, 0);
                        break;
                    case "quit":
                        return;
                    // Unknown commands, like blank lines, go on to the next line without printing
                    // the status.
                    default:
                        Console.WriteLine("unknown command: " + line.Trim());
                        continue;
                }
                // After each known command, prints the room name, the player's x rounded to a
                // whole number, and every text drawn on that frame joined by " | ".
                var state = (HouseState)AdventureGameState.Instance;
                Console.WriteLine(state.RoomName(state.Player.Room) + " x=" + state.Player.X.ToString("0", CultureInfo.InvariantCulture)
                    + ": " + string.Join(" | ", game.DrawnTexts.Select(text => text.Trim().Replace('\n', ' '))));
            }
        }
    }
}

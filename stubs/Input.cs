// Stand-in for PixelEngine's input and for the PlayStation Mobile SDK's GamePadButtons (a device
// stand-in): inputs are names that the host holds and releases; gamepad buttons, touch buttons
// and mapped inputs are all names here. Touches and gestures are made by the host and handed to
// PixGame.Touch and PixGame.Gesture.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Sce.PlayStation.Core.Input;

namespace PixelEngine
{
    public class PixInputManager
    {
        private readonly HashSet<string> held = new HashSet<string>();
        private HashSet<string> down = new HashSet<string>();
        private readonly HashSet<string> clicked = new HashSet<string>();
        private readonly HashSet<string> released = new HashSet<string>();
        private readonly HashSet<string> pending = new HashSet<string>();
        private readonly List<KeyValuePair<string, ButtonMapping>> mappings = new List<KeyValuePair<string, ButtonMapping>>();
        private readonly Dictionary<GamePadButtons, PixImage> buttonImages = new Dictionary<GamePadButtons, PixImage>();
        private readonly Dictionary<string, string[]> axes = new Dictionary<string, string[]>();

        /// <summary>Set by the host when a gamepad is the main input.</summary>
        public bool ControllerIsPrimary { get; set; }

        public void Hold(string name)
        {
            held.Add(name);
        }

        public void Release(string name)
        {
            held.Remove(name);
        }

        internal bool IsDown(string name)
        {
            return down.Contains(name);
        }

        internal void Advance()
        {
            var now = new HashSet<string>(held);
            foreach (var mapping in mappings)
            {
                if (held.Contains(mapping.Value.Button.ToString()))
                    now.Add(mapping.Key);
            }
            clicked.Clear();
            clicked.UnionWith(now.Except(down));
            clicked.UnionWith(pending);
            pending.Clear();
            released.Clear();
            released.UnionWith(down.Except(now));
            down = now;
        }

        public bool WasClicked(string name)
        {
            return clicked.Contains(name);
        }

        public bool WasReleased(string name)
        {
            return released.Contains(name);
        }

        public float GetAxis(string name)
        {
            string[] axis;
            if (!axes.TryGetValue(name, out axis))
                return 0;
            return (down.Contains(axis[1]) ? 1 : 0) - (down.Contains(axis[0]) ? 1 : 0);
        }

        public void AddPressed(string name)
        {
            pending.Add(name);
        }

        public void ClearPressed()
        {
            pending.Clear();
            clicked.Clear();
        }

        public bool UseControllerAsPrimaryInput()
        {
            return ControllerIsPrimary;
        }

        public PixImage GetInputImage(string name)
        {
            PixImage image;
            var mapping = mappings.FirstOrDefault(m => m.Key == name).Value;
            return mapping != null && buttonImages.TryGetValue(mapping.Button, out image) ? image : null;
        }

        public void AddDefaultMappings()
        {
            axes["MoveLeftRight"] = new[] { "Left", "Right" };
            AddMapping("ContinueOrBack", new ButtonMapping(GamePadButtons.Circle));
        }

        public void AddMapping(string name, ButtonMapping mapping)
        {
            mappings.Add(new KeyValuePair<string, ButtonMapping>(name, mapping));
        }

        public void SetButtonImage(GamePadButtons button, PixImage image)
        {
            buttonImages[button] = image;
        }
    }

    public class ButtonMapping
    {
        public ButtonMapping(GamePadButtons button)
        {
            Button = button;
        }

        internal GamePadButtons Button { get; }
    }

    public class PSMHost
    {
        public static GamePadButtons YesButton { get { return GamePadButtons.Cross; } }
    }

    public enum EPixTouchState
    {
        StartTouch,
        Press,
        Move,
        EndTouch
    }

    public enum EPixGestureType
    {
        Tap,
        DoubleTap,
        Hold,
        Flick,
        Pinch
    }

    public class PixTouch
    {
        public PixTouch(EPixTouchState touchState, Vector2 position, int touchID)
        {
            TouchState = touchState;
            Position = position;
            TouchID = touchID;
        }

        public EPixTouchState TouchState { get; }
        public Vector2 Position { get; }
        public int TouchID { get; }
    }

    public class PixGesture
    {
        public PixGesture(EPixGestureType gestureType, Vector2 position)
        {
            GestureType = gestureType;
            Position = position;
        }

        public EPixGestureType GestureType { get; }
        public Vector2 Position { get; }
    }
}

namespace Sce.PlayStation.Core.Input
{
    // Stand-in for the PlayStation Mobile SDK's gamepad buttons: the ones AdventureLib names.
    public enum GamePadButtons
    {
        /// <summary>
        /// The PlayStation Mobile SDK's GamePadButtons is a flags enum in which each button is its
        /// own bit, and it also names the directional pad, L, R, Select, Enter and Back. This stub
        /// keeps only these five, numbered 0 to 4 in order, so Cross is 0 here and button values
        /// can't be combined or masked as they are with the SDK's enum.
        /// </summary>
        Cross,
        Circle,
        Square,
        Triangle,
        Start
    }
}

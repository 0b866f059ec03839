// Stand-in for PixelEngine's user interface: a plain tree of elements with no layout engine
// (ContentLayout is the element's own size), drawn by walking its visible elements; game
// states that show popups; dialogs and the pause menu's GameMenu. Touch buttons are pressed
// while the input of their name is held.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public enum EHorizontalAlignment
    {
        Left,
        Center,
        Centered,
        Middle,
        Right,
        Stretch
    }

    public enum EVerticalAlignment
    {
        Top,
        Center,
        Centered,
        Middle,
        Bottom,
        Stretch
    }

    public class PixUI
    {
        public static PixImage DefaultPressedNinePatch { get; set; }
        public static PixImage DefaultUnpressedNinePatch { get; set; }
        public bool NeedLayoutUpdate { get; set; }
    }

    public class UIElement
    {
        public EHorizontalAlignment HorizontalAlignment { get; set; }
        public EVerticalAlignment VerticalAlignment { get; set; }
        public float HorizontalPadding { get; set; }
        public float VerticalPadding { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public PixColor BackgroundColor { get; set; }
        public bool Visible { get; set; } = true;
        public float Alpha { get; set; } = 1;
        public Rectangle ContentLayout { get { return new Rectangle(0, 0, (int)Width, (int)Height); } }

        public void UpdateContentLayout() { }

        public virtual bool HandleTouch(PixTouch touch)
        {
            return false;
        }

        public virtual bool HandleGesture(PixGesture gesture)
        {
            return false;
        }

        internal virtual IEnumerable<UIElement> Parts { get { return Enumerable.Empty<UIElement>(); } }

        protected virtual void DrawContents()
        {
            foreach (var part in Parts)
                part.Draw();
        }

        internal void Draw()
        {
            if (Visible)
                DrawContents();
        }

        // Topmost (last drawn) first, until one handles it.
        internal bool Offer(Func<UIElement, bool> handle)
        {
            return Visible && (Parts.Reverse().Any(part => part.Offer(handle)) || handle(this));
        }

        internal virtual void HandleMenuInput()
        {
            foreach (var part in Parts)
                part.HandleMenuInput();
        }
    }

    public class Dock : UIElement
    {
        public List<UIElement> Children { get; set; } = new List<UIElement>();
        internal override IEnumerable<UIElement> Parts { get { return Children; } }
    }

    public class VerticalStack : UIElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
        internal override IEnumerable<UIElement> Parts { get { return Children; } }
    }

    public class HorizontalStack : UIElement
    {
        public List<UIElement> Children { get; set; } = new List<UIElement>();
        public bool Greedy { get; set; }
        internal override IEnumerable<UIElement> Parts { get { return Children; } }
    }

    public class ImageElement : UIElement
    {
        public ImageElement() { }

        public ImageElement(string imageName) : this(PixGame.Instance.GetImage(imageName)) { }

        public ImageElement(PixImage image)
        {
            Image = image;
        }

        public PixImage Image { get; set; }
        public float Scale { get; set; } = 1;
    }

    public class TextBlock : UIElement
    {
        public TextBlock() { }

        public TextBlock(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public PixFont Font { get; set; }
        public PixColor TextColor { get; set; }

        protected override void DrawContents()
        {
            PixGame.Instance.DrawText(Text);
        }
    }

    public class TouchButton : UIElement
    {
        private readonly string name;
        private bool drawnPressed;

        public TouchButton(string name)
        {
            this.name = name;
        }

        public UIElement Child { get; set; }
        public bool Pressed { get { return PixGameBase.InputManager.IsDown(name); } }
        public bool AllowMultiTouch { get; set; }

        protected virtual void PressedChanged() { }

        internal override IEnumerable<UIElement> Parts { get { return Child == null ? Enumerable.Empty<UIElement>() : new[] { Child }; } }

        protected override void DrawContents()
        {
            if (Pressed != drawnPressed)
            {
                drawnPressed = Pressed;
                PressedChanged();
            }
            base.DrawContents();
        }
    }

    public class TextTouchButton : TouchButton
    {
        private readonly string text;

        public TextTouchButton(string name) : this(name, name) { }

        public TextTouchButton(string name, string text) : base(name)
        {
            this.text = text;
            TextHorizontalPadding = DefaultTextHorizontalPadding;
            TextVerticalPadding = DefaultTextVerticalPadding;
        }

        public static float DefaultTextHorizontalPadding { get; set; }
        public static float DefaultTextVerticalPadding { get; set; }
        public float TextHorizontalPadding { get; set; }
        public float TextVerticalPadding { get; set; }

        protected override void DrawContents()
        {
            base.DrawContents();
            PixGame.Instance.DrawText(text);
        }
    }

    public class BorderedTouchButton : TouchButton
    {
        public BorderedTouchButton(string name, UIElement content) : base(name)
        {
            Child = content;
        }
    }

    public class DialogInput
    {
        public string Text { get; set; }
        public string ButtonName { get; set; }
        public bool CloseOnInput { get; set; }
        public Action Action { get; set; }
        public bool WaitForRelease { get; set; }
    }

    public class InputDialog : UIElement
    {
        private UIElement contents;
        private readonly List<DialogInput> inputs = new List<DialogInput>();

        public InputDialog(PixImage backdrop) { }

        public InputDialog(PixImage backdrop, UIElement contents, params DialogInput[] inputs) : this(backdrop)
        {
            SetContents(contents);
            foreach (var input in inputs)
                AddInput(input);
        }

        public Action CloseAction { get; set; }

        public void SetContents(UIElement contents)
        {
            this.contents = contents;
        }

        public void AddInput(DialogInput input)
        {
            inputs.Add(input);
        }

        public virtual void HandleInput(PixInputManager inputManager)
        {
            foreach (var input in inputs)
            {
                if (input.WaitForRelease ? inputManager.WasReleased(input.ButtonName) : inputManager.WasClicked(input.ButtonName))
                {
                    if (input.Action != null)
                        input.Action();
                    if (input.CloseOnInput && CloseAction != null)
                        CloseAction();
                    return;
                }
            }
        }

        internal override IEnumerable<UIElement> Parts { get { return contents == null ? Enumerable.Empty<UIElement>() : new[] { contents }; } }

        protected override void DrawContents()
        {
            base.DrawContents();
            foreach (var input in inputs)
                PixGame.Instance.DrawText(input.Text);
        }
    }

    public class PopupGameState
    {
        private readonly PixImage popupBackdrop;
        private InputDialog popup;

        public PopupGameState(PixImage popupBackdrop)
        {
            this.popupBackdrop = popupBackdrop;
        }

        public bool DrawScene { get; set; }
        public bool UpdateWhenPaused { get; set; } = true;
        public UIElement Element { get; set; }

        public virtual void Start() { }

        public virtual void Stop()
        {
            ClosePopup();
        }

        public virtual void Update(float secondsElapsed)
        {
            if (popup != null)
                popup.HandleInput(PixGameBase.InputManager);
            else if (Element != null)
                Element.HandleMenuInput();
        }

        public virtual void DrawImages() { }

        public void ShowPopup(string message, params DialogInput[] inputs)
        {
            ShowPopup(new InputDialog(popupBackdrop, new TextBlock(message), inputs) { CloseAction = ClosePopup });
        }

        public void ShowPopup(InputDialog dialog)
        {
            popup = dialog;
        }

        public void ClosePopup()
        {
            popup = null;
        }

        internal void DrawUI()
        {
            if (Element != null)
                Element.Draw();
            if (popup != null)
                popup.Draw();
        }

        internal bool Offer(Func<UIElement, bool> handle)
        {
            return (popup != null && popup.Offer(handle)) || (Element != null && Element.Offer(handle));
        }
    }

    /// <summary>A menu of named items; an item runs its action when its input is clicked.</summary>
    public class GameMenu : UIElement
    {
        private readonly List<GameMenuItem> items = new List<GameMenuItem>();

        public GameMenuItem AddItem(string text, Action action)
        {
            var item = new GameMenuItem(text, action);
            items.Add(item);
            return item;
        }

        public void SelectIndex(int index, bool flag) { }

        internal override IEnumerable<UIElement> Parts { get { return items.Select(item => item.UIElement); } }

        internal override void HandleMenuInput()
        {
            var clicked = items.FirstOrDefault(item => item.UIElement.Visible && PixGameBase.InputManager.WasClicked(item.Name));
            if (clicked != null)
                clicked.Action();
        }
    }

    public class GameMenuItem
    {
        internal GameMenuItem(string name, Action action)
        {
            Name = name;
            Action = action;
            UIElement = new TextTouchButton(name);
        }

        internal string Name { get; }
        internal Action Action { get; }
        public UIElement UIElement { get; }
    }
}

// Stand-in for PixelEngine, the maker's own engine, which is served nowhere: the game, its
// states and scenes, one frame of the loop, and plain stand-ins for the store, the browser,
// audio (written to Log) and saving (kept in memory). Only what AdventureLib calls, and what
// a host (the example, the tests) needs to drive it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public class PixGameBase
    {
        public static PixInputManager InputManager { get; protected set; }
        public static bool SupportsTouch { get; set; }
        public static bool IsTouchOnly { get; set; }
    }

    public class PixGame : PixGameBase
    {
        private readonly Dictionary<string, PopupGameState> states = new Dictionary<string, PopupGameState>();
        private readonly List<PopupGameState> stateStack = new List<PopupGameState>();
        private readonly List<PixScene> scenes = new List<PixScene>();
        private readonly Dictionary<string, PixImage> images = new Dictionary<string, PixImage>();
        private bool paused;

        public static PixGame Instance { get; private set; }
        public static int PixelScale { get; private set; }
        public static PixRandom Random { get; } = new PixRandom();

        public PixGame(int screenWidth, int screenHeight)
        {
            Instance = this;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            PixelScale = Math.Max(1, screenHeight / 50); // about 50 art pixels fill the screen's height
            TitleSafeArea = new Rectangle(0, 0, screenWidth, screenHeight);
            InputManager = new PixInputManager();
        }

        public int ScreenWidth { get; }
        public int ScreenHeight { get; }
        public float ScreenPPI { get; } = 220; // the PS Vita's screen
        public Rectangle TitleSafeArea { get; }
        public float CameraX { get { return TopScene == null ? 0 : TopScene.CameraX; } }
        public float CameraY { get { return TopScene == null ? 0 : TopScene.CameraY; } }
        public float SecondsElapsed { get; private set; }
        public PixFont DefaultFont { get; } = new PixFont();
        public PixUI UserInterface { get; } = new PixUI();
        public PixColor BackgroundColor { get; set; }
        public bool IsTrialMode { get; private set; } = true;
        public PopupGameState CurrentGameState { get { return stateStack.Count == 0 ? null : stateStack[stateStack.Count - 1]; } }
        private PixScene TopScene { get { return scenes.Count == 0 ? null : scenes[scenes.Count - 1]; } }

        // The host's side: where sounds, URLs and the store write, the texts drawn in the last frame, and whether Exit was called.
        public TextWriter Log { get; set; } = Console.Out;
        public List<string> DrawnTexts { get; } = new List<string>();
        public bool Exited { get; private set; }

        public void AddGameState(string name, PopupGameState state)
        {
            states[name] = state;
        }

        public virtual void Initialize() { }
        public virtual void LoadContent() { }
        public virtual void LostControl() { }

        /// <summary>One frame: input, the top state, the top scene's objects unless paused, then drawing.</summary>
        public void RunFrame(float secondsElapsed)
        {
            SecondsElapsed = secondsElapsed;
            InputManager.Advance();
            var state = CurrentGameState;
            if (state != null && (state.UpdateWhenPaused || !paused))
                state.Update(secondsElapsed);
            if (!paused && TopScene != null)
                TopScene.Update(secondsElapsed);
            Draw();
        }

        public virtual void Draw()
        {
            DrawnTexts.Clear();
            if (TopScene != null)
                TopScene.Draw();
            if (CurrentGameState != null)
            {
                CurrentGameState.DrawImages();
                CurrentGameState.DrawUI();
            }
        }

        internal void DrawText(string text)
        {
            if (!string.IsNullOrEmpty(text))
                DrawnTexts.Add(text);
        }

        /// <summary>A touch or gesture from the host, offered to the top state's UI.</summary>
        public void Touch(PixTouch touch)
        {
            if (CurrentGameState != null)
                CurrentGameState.Offer(element => element.HandleTouch(touch));
        }

        public void Gesture(PixGesture gesture)
        {
            if (CurrentGameState != null)
                CurrentGameState.Offer(element => element.HandleGesture(gesture));
        }

        public PixImage GetImage(string name)
        {
            PixImage image;
            if (!images.TryGetValue(name, out image))
            {
                var header = new byte[24];
                using (var file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Content", name + ".png")))
                    file.ReadExactly(header, 0, header.Length);
                images[name] = image = new PixImage(ReadBigEndian(header, 16), ReadBigEndian(header, 20));
            }
            return image;
        }

        private static int ReadBigEndian(byte[] bytes, int at)
        {
            return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
        }

        public void PlaySound(string name)
        {
            PlaySound(name, 1);
        }

        public void PlaySound(string name, float volume)
        {
            Log.WriteLine("sound: " + name + " " + volume.ToString("0.00", CultureInfo.InvariantCulture));
        }

        public void AddObject(PixObject obj)
        {
            TopScene.AddObject(obj);
        }

        public void RemoveObject(PixObject obj)
        {
            TopScene.RemoveObject(obj);
        }

        public void PushScene(PixScene scene)
        {
            scenes.Add(scene);
        }

        public void PopScene()
        {
            scenes.RemoveAt(scenes.Count - 1);
        }

        public void SetGameState(string name)
        {
            while (stateStack.Count > 0)
                PopGameState();
            PushGameState(name, false);
        }

        public void PushGameState(string name, bool flag)
        {
            stateStack.Add(states[name]);
            states[name].Start();
        }

        public void PopGameState()
        {
            var state = CurrentGameState;
            stateStack.RemoveAt(stateStack.Count - 1);
            state.Stop();
        }

        public PopupGameState GetGameState(string name)
        {
            return states[name];
        }

        public void PauseGame()
        {
            paused = true;
        }

        public void ResumeGame()
        {
            paused = false;
        }

        // Store: it always answers unpaid; only a call of GamePurchased (a test's own) marks the game bought.
        public virtual void PurchaseGame()
        {
            Log.WriteLine("store: purchase asked, not paid");
        }

        public virtual void GamePurchased()
        {
            IsTrialMode = false;
        }

        public void OpenUrl(string url)
        {
            Log.WriteLine("url: " + url);
        }

        public void ShowWebsite()
        {
            Log.WriteLine("url: the developer's website");
        }

        public void ShowCompanyInStore()
        {
            Log.WriteLine("store: the developer's page");
        }

        public void Exit()
        {
            Exited = true;
        }
    }

    public class PixRandom
    {
        private Random random = new Random();

        public float Next()
        {
            return random.NextSingle();
        }

        public void Seed(int seed)
        {
            random = new Random(seed);
        }
    }

    public class RandomBucket<T>
    {
        private readonly List<T> items = new List<T>();

        public void Add(T item)
        {
            items.Add(item);
        }

        public int ChooseCount()
        {
            return items.Count;
        }

        public T Choose()
        {
            return items[(int)(PixGame.Random.Next() * items.Count)];
        }
    }

    public static class PixUtil
    {
        public static float Lerp(float from, float to, float amount)
        {
            return from + (to - from) * amount;
        }
    }

    public static class PixSaveState
    {
        private static readonly Dictionary<string, bool> values = new Dictionary<string, bool>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static bool GetBool(string key) { return values[key]; }
        public static void SetBool(string key, bool value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public enum EAppStore
    {
        GooglePlayStore,
        PlayStation,
        Other
    }

    /// <summary>What the platform's store allows; the host may change it.</summary>
    public static class AppStore
    {
        public static bool CanOpenURLs { get; set; } = true;
        public static bool NeedsTitleSafeArea { get; set; }
        public static EAppStore StoreType { get; set; } = EAppStore.PlayStation;
    }
}

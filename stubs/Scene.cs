// Stand-in for PixelEngine's scenes and entities: objects in a scene, entities that move by
// their speed and gravity and take their size from their image, collision by plain bounds,
// named animation sequences, and the screen fade. Particles are a plain stand-in that draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public class PixObject
    {
        public virtual void SetScene(PixScene scene) { }
        public virtual void AddedToGame() { }
        public virtual void RemovedFromGame() { }
        public virtual void Update(float secondsElapsed) { }
        public virtual void Draw() { }
    }

    public class PixEntity : PixObject
    {
        protected float height;
        private PixImage image;
        private string collisionGroup;

        public float X { get; set; }
        public float Y { get; set; }
        public float DX { get; set; }
        public float DY { get; set; }
        public float Width { get; private set; }
        public float Height { get { return height; } }
        public float MidX { get { return X + Width / 2; } }
        public float MidY { get { return Y + height / 2; } }
        public float Speed { get { return (float)Math.Sqrt(DX * DX + DY * DY); } }
        public float Depth { get; set; }
        public float Gravity { get; set; }
        public float CollisionPriority { get; set; }
        public bool Visible { get; set; } = true;
        public PixMask Mask { get; set; }
        public PixScene Scene { get; private set; }
        public PixAnimation Animation { get; } = new PixAnimation();
        public Rectangle BoundingBox { get { return new Rectangle((int)X, (int)Y, (int)Width, (int)height); } }
        public virtual bool CollisionEnabled { get { return true; } }

        public PixImage Image
        {
            get { return image; }
            set
            {
                image = value;
                Width = value.Width * PixGame.PixelScale;
                height = value.Height * PixGame.PixelScale;
            }
        }

        public void SetCollisionGroup(string group)
        {
            collisionGroup = group;
        }

        internal bool IsIn(string group)
        {
            return collisionGroup == group;
        }

        public float GetDistance(float x, float y)
        {
            return Vector2.Distance(new Vector2(MidX, MidY), new Vector2(x, y));
        }

        public float GetDistance(PixEntity other)
        {
            return GetDistance(other.MidX, other.MidY);
        }

        public override void SetScene(PixScene scene)
        {
            Scene = scene;
        }

        public override void Update(float secondsElapsed)
        {
            DY += Gravity * secondsElapsed;
            X += DX * secondsElapsed;
            Y += DY * secondsElapsed;
        }
    }

    public class PixAnimation
    {
        private readonly Dictionary<string, PixAnimationSequence> sequences = new Dictionary<string, PixAnimationSequence>();

        public PixAnimation()
        {
            PlaySequence("Default");
        }

        public PixAnimationSequence CurrentSequence { get; private set; }
        public int CurrentFrame { get; private set; }

        public void PlaySequence(string name)
        {
            PixAnimationSequence sequence;
            if (!sequences.TryGetValue(name, out sequence))
                sequences[name] = sequence = new PixAnimationSequence(name);
            CurrentSequence = sequence;
            CurrentFrame = 0;
        }

        public void SetFrame(int frame)
        {
            CurrentFrame = frame;
        }
    }

    public class PixAnimationSequence
    {
        internal PixAnimationSequence(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public float AnimationSpeed { get; set; } = 1;
    }

    public class PixScene
    {
        private readonly List<PixObject> objects = new List<PixObject>();

        public float CameraX { get; set; }
        public float CameraY { get; set; }

        public void AddObject(PixObject obj)
        {
            objects.Add(obj);
            obj.SetScene(this);
            obj.AddedToGame();
        }

        public void AddObject(PixObject obj, bool flag)
        {
            AddObject(obj);
        }

        public void RemoveObject(PixObject obj)
        {
            if (objects.Remove(obj))
                obj.RemovedFromGame();
        }

        public void RemoveAllObjects()
        {
            foreach (var obj in objects.ToList())
                RemoveObject(obj);
        }

        public PixEntity CheckClosestCollision(PixEntity entity, string collisionGroup)
        {
            return CheckClosestCollision(entity, entity.Mask, collisionGroup, null);
        }

        // Masks are plain bounds here: the entity's own bounding box is tested.
        public PixEntity CheckClosestCollision(PixEntity entity, PixMask mask, string collisionGroup, Func<PixEntity, bool> filter)
        {
            return objects.OfType<PixEntity>()
                .Where(other => other != entity && other.IsIn(collisionGroup) && other.CollisionEnabled
                    && other.BoundingBox.Intersects(entity.BoundingBox) && (filter == null || filter(other)))
                .OrderBy(other => other.GetDistance(entity))
                .FirstOrDefault();
        }

        // A frame walks a copy of the list, skipping what an earlier object removed.
        internal void Update(float secondsElapsed)
        {
            foreach (var obj in objects.ToList())
            {
                if (objects.Contains(obj))
                    obj.Update(secondsElapsed);
            }
        }

        internal void Draw()
        {
            foreach (var obj in objects.ToList())
                obj.Draw();
        }
    }

    public class PixPixelScene : PixScene
    {
    }

    public static class PixelCollision
    {
        public static bool CheckCollision(PixEntity a, PixEntity b)
        {
            return a.CollisionEnabled && b.CollisionEnabled && a.BoundingBox.Intersects(b.BoundingBox);
        }
    }

    public class ScreenFade : PixObject
    {
        private float target;
        private float speed;

        public ScreenFade(PixColor color, float value)
        {
            CurrentValue = target = value;
        }

        /// <summary>1 when faded in (the scene shows), 0 when faded out.</summary>
        public float CurrentValue { get; private set; }

        public void FadeIn(float seconds)
        {
            FadeTo(1, seconds);
        }

        public void FadeOut(float seconds)
        {
            FadeTo(0, seconds);
        }

        private void FadeTo(float value, float seconds)
        {
            target = value;
            if (seconds <= 0)
                CurrentValue = value;
            else
                speed = 1 / seconds;
        }

        public override void Update(float secondsElapsed)
        {
            float step = speed * secondsElapsed;
            CurrentValue = CurrentValue < target ? Math.Min(target, CurrentValue + step) : Math.Max(target, CurrentValue - step);
        }
    }

    public class PixelParticleSystem
    {
        public PixelParticleSystem(int pixelScale, int maxParticles) { }
        public void Update(float secondsElapsed) { }
        public void Draw() { }
        public void Clear() { }
    }
}

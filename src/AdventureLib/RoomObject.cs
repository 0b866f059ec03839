using System;
using System.Linq;
using PixelEngine;

namespace AdventureLib
{
	public class RoomObject : PixEntity
	{
		private Room room;
		private String name;
		private float volumeDecayFactor;

		public virtual Room Room
		{
			get { return room; }
			set { room = value; }
		}

		/// <summary>
		/// A name for this object used by scripts to refer to the object.
		/// </summary>
		public virtual String Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// The object's horizontal center.
		/// </summary>
		public virtual float RoomXCenter
		{
			get
			{
				return MidX;
			}
		}

		/// <summary>
		/// A value that dictates how quickly the object's sound decays.
		/// Larger values make the object audible further away.
		/// </summary>
		public float VolumeDecayFactor
		{
			get { return volumeDecayFactor; }
			set { volumeDecayFactor = value; }
		}

		/// <summary>
		/// Return the volume of any RoomObject sound attached to this object.
		/// Objects fade the more distant the player is from them and when
		/// the player is in a different room.
		/// </summary>
		public virtual float Volume
		{
			get
			{
				// Silent outside the current zone or without a scene.
				if (Room == null || Room.Zone != AdventureGameState.Instance.CurrentRoom.Zone)
				{
					return 0;
				}
				if (Scene == null) return 0;
				float dist = GetDistance(Scene.CameraX + PixGame.Instance.ScreenWidth / 2, Scene.CameraY + PixGame.Instance.ScreenHeight / 2);
				// At scale 1 and factor 30, full volume within 30 px, 0.5 at 60 px, 0.25 at 120
				// px. At distance 0 the float division gives infinity, which Min caps at 1. The
				// result is then scaled by FadeLevel.
				return Math.Min(1, PixGame.PixelScale * VolumeDecayFactor / dist) * AdventureGameState.Instance.FadeLevel;
			}
		}

		/// <summary>
		/// Returns a new RoomObject.
		/// </summary>
		public RoomObject() : base()
		{
			// Default decay factor, the full-volume radius in scaled pixels.
			VolumeDecayFactor = 30;
		}

		/// <summary>
		/// Initializes the object with a single frame image.
		/// </summary>
		/// <param name="textureName">Name of texture for this object.</param>
		public void InitializeFromSimpleImage(String textureName)
		{
			this.Image = PixGame.Instance.GetImage(textureName);
		}

		/// <summary>
		/// Called when the object has been added to a room.
		/// </summary>
		public virtual void AddedToRoom()
		{
		}

		public override void Draw()
		{
			// Skips drawing when the object lies wholly outside the camera rectangle.
			if (X > Scene.CameraX + AdventureGame.Instance.ScreenWidth) return;
			if (BoundingBox.Right < Scene.CameraX) return;
			if (Y > Scene.CameraY + AdventureGame.Instance.ScreenHeight) return;
			if (BoundingBox.Bottom < Scene.CameraY) return;
			base.Draw();
		}
	}
}

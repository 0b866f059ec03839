using PixelEngine;
using Microsoft.Xna.Framework;
using System;

namespace AdventureLib
{
    /// <summary>
    /// A moving RoomObject that Bounces and Sticks to the environment based on collisions of its bounding box
    /// </summary>
	public class MovingRoomObject : InteractableEntity
    {
		#region Fields

	    private Room newRoom;
        private float restitution;
		private float floorLevel;
		private bool grounded;
		private string bounceSound;

		#endregion
		#region Properties

		public float Restitution
		{
			get { return restitution; }
			set { restitution = value; }
		}

		public float FloorLevel
		{
			get { return floorLevel; }
			set { floorLevel = value; }
		}

		public bool OnGround
		{
			get { return grounded; }
			private set { grounded = value; }
		}

		public string BounceSound
        {
            get { return bounceSound; }
            set { bounceSound = value; }
        }

        #endregion
        #region Constructor

        public MovingRoomObject() 
			: base()
		{
			BounceSound = "Bounce";
			Restitution = 0.5f;
			Gravity = PixGame.PixelScale * 11 * 11;
		}

		#endregion

		#region Methods

		public override void AddedToGame()
		{
			base.AddedToGame();

			DX = 0;
			DY = 0;
		}

		public override void RemovedFromGame()
		{
			base.RemovedFromGame();

            // A falling object removed from the game is snapped onto its floor.
            if (Gravity != 0)
            {
                Y = FloorLevel - Height;
            }
		}

		public override void Update(float secondsElapsed)
		{
			// Reset every frame; only Bounce sets it, so it is true only in the frame the vertical
			// speed settles.
			OnGround = false;
			
			//Gravity.
			base.Update(secondsElapsed);
			
			// Looked up after base.Update has moved the object.
			newRoom = AdventureGameState.Instance.GetContainingRoom(this);
			
			//Bounces off the floor level.
			if (Gravity != 0 && DY != 0)
			{
				if (Y + height > FloorLevel)
				{
					Bounce();
				}
			}
			
			//Bounces off the left and right of Room
			if (DX != 0)
            {
                // Clamped to the room's move bounds unless HasObjectLeft/Right reports an object.
                // Clearing newRoom means a wall hit never changes room in the same frame.
                if (!CheckLeftEdge())
                {
                    X = Room.StartMoveX;
                    HitWall();

                    newRoom = null;
                }

                if (!CheckRightEdge())
                {
                    X = Room.EndMoveX - Width;
                    HitWall();

                    newRoom = null;
                }
			}
			
			// Hands the object over to the room it now lies in.
			if (newRoom != null && newRoom != Room)
			{
				Room.RemoveObject(this, false);
				Room = newRoom;
				
				Room.AddObject(this, false);
			}
		}
        
        /// <summary>
        /// Checks the left end of the room based on the chracter's
        /// bounding box for a wall or the specified debund for the room
        /// </summary>
        public virtual bool CheckLeftEdge()
        {
            return Room.HasObjectLeft(BoundingBox.Bottom) || X > Room.StartMoveX;
        }

        /// <summary>
        /// Checks the right end of the room based on the chracter's
        /// bounding box for a wall or the specified debund for the room 
        /// </summary>
        public virtual bool CheckRightEdge()
        {
            return Room.HasObjectRight(BoundingBox.Bottom) || X + Width < Room.EndMoveX;
        }
        
        /// <summary>
        /// If this hits a wall this method stops this from moving left and right
        /// and plays the bounce sound
        /// </summary>
        public virtual void HitWall()
        {
            Hit();

            DX = 0;
        }
        
        /// <summary>
        /// COnfigures bounce
        /// </summary>
		public virtual void Bounce()
        {
            Hit();

            DX *= Restitution;
            // Reverses and damps. With Restitution 0.5, DY 40 becomes -20.
            DY = -DY * Restitution;

            // Bounces slower than 5 scaled pixels stop here and count as grounded.
            if (Math.Abs(DY) < PixGame.PixelScale * 5)
            {
                DY = 0;
                OnGround = true;
            }

            // Snaps to the floor so the object never rests below it.
            Y = FloorLevel - height;
        }

        /// <summary>
        /// Configures hitting something and plays sound
        /// </summary>
        public virtual void Hit()
        {
            // Volume grows with Speed and is full at 20 scaled pixels. Below a quarter (speed
            // under 5 scaled) nothing plays.
            float volume = Math.Min(Speed / (PixGame.PixelScale * 20), 1.0f);

            if (volume > 0.25f)
            {
                PixGame.Instance.PlaySound(BounceSound, Volume * volume);
            }
        }

		#endregion
	}
}

using System;
using System.Linq;
using PixelEngine;

namespace AdventureLib
{
	public class MovingActor : Speaker
	{
		public float RunSpeed;
		/// <summary>
		/// Extreme defaults leave the room limits in force until a script narrows them.
		/// </summary>
		public float ForceStartMoveX = float.MinValue;
		public float ForceEndMoveX = float.MaxValue;

		private float fromX;
		private float drag;
		private Action arriveAction;
		private float forceMove;
		private bool obeyObjectBounds;
		private float destinationX;
		private bool moveToLocation = false;
		private bool canMove;

		public float Drag
		{
			get { return drag; }
			set { drag = value; }
		}

		public float ForceMove
		{
			get { return forceMove; }
			set { forceMove = value; }
		}

		/// <summary>
		/// If true, the object will not be permitted to travel outside of the 
		/// room object boundaries.
		/// </summary>
		public bool ObeyObjectBounds
		{
			get { return obeyObjectBounds; }
			set { obeyObjectBounds = value; }
		}

		/// <summary>
		/// Allows user movement of this actor. GoToX movement is permitted regardless.
		/// </summary>
		public bool CanMove
		{
			get { return canMove; }
			set { canMove = value; }
		}

		/// <summary>
		/// The X coordinate this actor is currently moving toward.
		/// </summary>
		public float DestinationX
		{
			get { return destinationX; }
			private set { destinationX = value; }
		}

		/// <summary>
		/// True if the actor is currently moving to a location via GoToX.
		/// </summary>
		public bool Moving
		{
			get { return moveToLocation; }
		}

		/// <summary>
		/// The X coordinate at which the actor can no longer move left
		/// within its current room.
		/// </summary>
		public float StartMoveX
		{
			get { return Math.Max(ForceStartMoveX, Room.StartMoveX); }
		}

		/// <summary>
		/// The X coordinate at which the actor can no longer move right
		/// within its current room.
		/// </summary>
		public float EndMoveX
		{
			get { return Math.Min(ForceEndMoveX, Room.EndMoveX); }
		}

		public MovingActor()
		{
			// Acceleration and drag balance at 300 / 12 = 25 scaled pixels per second. At that
			// speed the walk animation speed is 25 × 0.4 = 10, exactly its cap.
			RunSpeed = 300 * PixGame.PixelScale;
			Drag = 0.8f;
			DestinationX = 0;
			ForceMove = 0;
		}

		/// <summary>
		/// Moves this actor to the given x position.
		/// </summary>
		/// <param name="x">X position within the room.</param>
		public virtual void GoToX(float x)
		{
			GoToX(x, null);
		}

		/// <summary>
		/// Moves this actor to the given x position and calls the given Action
		/// when it gets there.
		/// </summary>
		/// <param name="x">X position within the room.</param>
		/// <param name="arriveAction">An action to call when this entity arrives at the given location.</param>
		public virtual void GoToX(float x, Action arriveAction)
		{
			DestinationX = x;
			fromX = MidX;
			moveToLocation = true;

			if (DestinationX > MidX)
			{
				Animation.PlaySequence("WalkRight");
			}
			else
			{
				Animation.PlaySequence("WalkLeft");
			}
			this.arriveAction = arriveAction;
		}

		public override void AddedToGame()
		{
			base.AddedToGame();
		}

		public override void Update(float secondsElapsed)
		{
			base.Update(secondsElapsed);

			if (Animation.CurrentSequence.Name == "WalkLeft" || Animation.CurrentSequence.Name == "WalkRight")
			{
				Animation.CurrentSequence.AnimationSpeed = Math.Min(Math.Abs(DX) / PixGame.PixelScale * 0.4f, 10);
			}

			Room r = AdventureGameState.Instance.GetContainingRoom(this);

			float move = 0;
			if (CanMove && AdventureGameState.Instance.CameraFocusEntity == this)
			{
				move = PixGameBase.InputManager.GetAxis("MoveLeftRight");
			}

			// Priority order: player input cancels GoToX and any forced move. A ForceMove is
			// consumed in one frame. Only then does GoToX steer.
			if (move != 0)
			{
				moveToLocation = false;
				DestinationX = 0;
				ForceMove = 0;
			}
			else if (ForceMove != 0)
			{
				moveToLocation = false;
				move = ForceMove;
				ForceMove = 0;
				DestinationX = 0;
			}
			else if (moveToLocation)
			{
				// Arrival is tested against the side recorded in fromX, so passing the destination
				// still counts as arriving.
				if (DestinationX > fromX)
				{
					if (MidX >= DestinationX)
					{
						moveToLocation = false;
					}
					else
					{
						move = 1;
					}
				}
				else
				{
					if (MidX <= DestinationX)
					{
						moveToLocation = false;
					}
					else
					{
						move = -1;
					}
				}
				if (!moveToLocation)
				{
					// Called once, in the frame arrival is detected. Stop() and player input drop
					// it without calling it.
					if (arriveAction != null) arriveAction();
				}
			}

			float acc = move * RunSpeed;
			DX += acc * secondsElapsed;

			// Drag 0.8 times 15 is a decay of 12 per second: at 60 fps, 20% of DX per frame. A
			// frame longer than 1/12 s would overshoot, so DX is zeroed instead of reversed.
			float decay = DX * Drag * secondsElapsed * 15;
			if (Math.Abs(decay) > Math.Abs(DX))
			{
				DX = 0;
			}
			else
			{
				DX -= decay;
			}

			if (DX != 0)
			{
				// Speeds under one scaled pixel per second snap to zero so the actor comes to
				// rest.
				if (Math.Abs(DX) < PixGame.PixelScale)
				{
					DX = 0;
				}
			}

			//prevent the player from moving OOB
			if (DX != 0)
			{
				// Clamping applies only on a side without an exit. Setting r to null keeps Room
				// unchanged on a clamped frame.
				if (!HasLeftExit() && X < StartMoveX)
				{
					X = StartMoveX;
					Stop();
					r = null;
				}
				if (!HasRightExit() && X + Width > EndMoveX)
				{
					X = EndMoveX - Width;
					Stop();
					r = null;
				}
			}

			if (r != null) Room = r;
		}

		public override void Draw()
		{
			if (Room.Zone != AdventureGameState.Instance.CurrentRoom.Zone) return;
			base.Draw();
		}

		private bool HasLeftExit()
		{
			// A forced limit inside the room's own start rules out leaving on that side.
			if (StartMoveX > Room.StartX)
				return false;
			return ObeyObjectBounds ? Room.HasObjectLeft(BoundingBox.Bottom) : Room.HasLeftExit;
		}

		private bool HasRightExit()
		{
			if (EndMoveX < Room.EndX)
				return false;
			return ObeyObjectBounds ? Room.HasObjectRight(BoundingBox.Bottom) : Room.HasRightExit;
		}

		/// <summary>
		/// Halts this object's movement
		/// </summary>
		public virtual void Stop()
		{
			moveToLocation = false;
			DX = 0;
			DestinationX = 0;
		}

		/// <summary>
		/// Toggles the animation between its first two frames.
		/// </summary>
		public void SwitchPose()
		{
			// Flips between frames 0 and 1 only.
			Animation.SetFrame(1 - Animation.CurrentFrame);
		}
	}
}

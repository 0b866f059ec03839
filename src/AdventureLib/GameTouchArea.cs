/*
 * Turns touches and gestures into movement for the camera's focus entity, but only while it is a
 * MovingActor with CanMove set; otherwise both handlers return false and the input is not
 * consumed. Touch positions are screen-relative, so they are compared with the entity's midpoint
 * minus CameraX, while a tap adds CameraX back to get a world X. A touch start records in dx which
 * side of the entity was touched. Later press and move events force movement only toward that
 * side.
 */
using System;
using PixelEngine;
using Microsoft.Xna.Framework;

namespace AdventureLib
{
	public class GameTouchArea : UIElement
    {
        /// <summary>
        /// Side chosen at touch start: 1 for right, -1 for left, and 0 once the tracked touch has
        /// ended.
        /// </summary>
        private float dx = 0;
        private bool haveTouch = false;
        private int touchID;
        private Vector2 lastTouchPosition;

        public override bool HandleTouch(PixTouch touch)
        {
            MovingActor entity = AdventureGameState.Instance.CameraFocusEntity as MovingActor;

			if (entity != null && entity.CanMove)
			{
                float midX = entity.MidX - PixGame.Instance.CameraX;

                switch (touch.TouchState)
				{
					case EPixTouchState.Move:
						// Example: with midX 100, a finger that starts at 120 and drifts to 80
						// keeps dx at 1, so ForceMove is not set to -1 and the entity is not
						// pushed left.
						if (touch.Position.X > midX)
						{
                            if (dx == 1)
                                entity.ForceMove = 1;
						}
						else
						{
                            if (dx == -1)
                                entity.ForceMove = -1;
						}

						break;
						
					case EPixTouchState.Press:
						if (touch.Position.X > midX)
						{
							dx = 1;
							entity.ForceMove = 1;
						}
						else
						{
							dx = -1;
							entity.ForceMove = -1;
						}

						lastTouchPosition = touch.Position;
						break;
						
					case EPixTouchState.StartTouch:
						if (touch.Position.X > midX)
						{
							dx = 1;
						}
						else
						{
							dx = -1;
						}

						touchID = touch.TouchID;
						lastTouchPosition = touch.Position;
						haveTouch = true;

						break;
						
					case EPixTouchState.EndTouch:
						// Only the touch recorded at StartTouch clears dx; ending any other touch
						// leaves the state intact.
						if (touchID == touch.TouchID)
						{
							dx = 0;
							haveTouch = false;
						}

						break;
				}

				return true;
			}
			else
			{
				return false;
			}
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            MovingActor entity = AdventureGameState.Instance.CameraFocusEntity as MovingActor;

			if (entity != null && entity.CanMove)
			{
                switch (gesture.GestureType)
				{
					case EPixGestureType.Flick:
						break;
						
					case EPixGestureType.DoubleTap:
						break;
						
					case EPixGestureType.Hold:
						break;

                    case EPixGestureType.Tap:
                        entity.GoToX(gesture.Position.X + PixGame.Instance.CameraX);
                        break;

					case EPixGestureType.Pinch:
                        // A pinch counts only within PixelScale * 20 of the entity's midpoint in
                        // world X. It is passed on as a pressed "Interact" input rather than
                        // handled here.
                        if (Math.Abs(entity.MidX - (gesture.Position.X + PixGame.Instance.CameraX)) < PixGame.PixelScale * 20)
						{
                            PixGameBase.InputManager.AddPressed("Interact");
						}
						break;
				}

				return true;
			}
			else
			{
				return false;
			}
        }

		#region Constructor

		public GameTouchArea()
		{
		}

        #endregion
    }
}

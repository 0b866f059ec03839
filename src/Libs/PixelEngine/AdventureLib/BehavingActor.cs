/*
 * A non-player actor that finds its room each update, ticks its timers, picks up and later drops
 * loose items, and pokes nearby interactables at random. It moves under one of three behaviours by
 * setting Acceleration, which is added to DX each frame. FindObject travels room to room. FindExit
 * picks the openable door or side exit whose far end lies nearest the target. visitedRooms blocks
 * revisits, and CanReachTargetFromRoom does a depth-first search over the remaining rooms. On
 * reaching a player target the actor switches to FollowAndTalk, and for any other target it
 * wanders; either way findAction then runs. overrideZoneCheck is raised only around collision
 * checks so that CollisionEnabled skips its zone test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PixelEngine;

namespace AdventureLib
{
	public enum EActorBehavior
	{
		Wander,
		FindObject,
		FollowAndTalk,
		Custom
	}

	public class BehavingActor : MovingActor
	{
		public EActorBehavior Behavior
		{
			get;
			protected set;
		}
		
		public InventoryItem Item
		{
			get;
			set;
		}
		
		/// <summary>
		/// Source of SaySomething's lines; while it is empty, the actor says nothing.
		/// </summary>
		protected RandomBucket<string> sayTextBucket = new RandomBucket<string>();
		
		protected bool overrideZoneCheck = false;
		
		protected RoomObject targetObject;
		
		protected InteractableEntity collidingEntity;
		
		/// <summary>
		/// Velocity change per second, always RunSpeed, -RunSpeed or 0, applied to DX at the end of
		/// Update.
		/// </summary>
		private float Acceleration = 0f;
		private float secondsSinceAction = 0f;
		private float secondsToAction = 0f;
		private float interactSeconds = 0f;
		private float itemInteractSeconds = 0f;
		
		/// <summary>
		/// Remembered so that a just-dropped item needs 10 seconds, not 2, before it can be picked
		/// up again.
		/// </summary>
		private InventoryItem lastHeldItem = null;
	
		/// <summary>
		/// An actor in a different zone from the current room does not collide unless
		/// overrideZoneCheck is set.
		/// </summary>
		public override bool CollisionEnabled { get { if(!overrideZoneCheck && Room.Zone != AdventureGameState.Instance.CurrentRoom.Zone) return false; else return base.CollisionEnabled; } }
		
		public void Activate()
		{
			StartFindObject(AdventureGameState.Instance.Player);
		}
		
		public override void Stop()
		{
			base.Stop();
			
			// Shortens the wait before Wander's next random choice to half a second of
			// secondsSinceAction.
			secondsToAction = 0.5f;
		}
		
		private float idleSeconds = 0f;
		
		public override void Update (float secondsElapsed)
		{
			Room = AdventureGameState.Instance.GetContainingRoom(this);
			
			base.Update (secondsElapsed);
			
			if(Behavior == EActorBehavior.Custom) return;
			
			// While idleSeconds counts down, all behaviour and timers are frozen; it is set to 0.5
			// after passing a door or losing a followed target.
			if(idleSeconds > 0f)
			{
				idleSeconds -= secondsElapsed;
				return;
			}
			
			interactSeconds += secondsElapsed;
			itemInteractSeconds += secondsElapsed;
			secondsSinceAction += secondsElapsed;
			
			if(AdventureGameState.Instance.Player.CanMove)
			{
				if(Room == AdventureGameState.Instance.Player.Room || (targetObject != null && Room == targetObject.Room))
				{
					// Check for items on ground, pick up
					if (Item == null) {
						InventoryItem i = Scene.CheckClosestCollision (this, "InventoryItem") as InventoryItem;
						// Only loose, horizontally still items qualify. Example: an item dropped 3
						// seconds ago is skipped if it was the last one held, but another item is
						// taken after 2 seconds.
						if (i != null && i.Container == null && i.DX == 0f && (itemInteractSeconds > 10f || (itemInteractSeconds > 2f && i != lastHeldItem))) {
							if (i.Pickup (this)) {
								Item = i;
								if (Item.Container != null) {
									Item.Container.RemoveItem (Item, true);
								} else {
									i.Room.RemoveObject (i);
								}
								// While held, the item is out of its room, its container and the
								// game's object list; DropItem hands it back through Item.Drop.
								PixGame.Instance.RemoveObject (Item);
								SayText ("Cool, " + (Item.IsNamePlural ? "some" : Item.IndefiniteArticle) + " " + Item.Name + "!", 2f);
								lastHeldItem = Item;
								itemInteractSeconds = 0f;
								PixGame.Instance.PlaySound (Item.Sound, Volume);
							}
						}
					} else if (Item != null && itemInteractSeconds > 5f) {
						// Drops only when at least 50 scaled pixels from both room edges.
						if(X > Room.StartX + PixGame.PixelScale * 50 && X < Room.EndX - PixGame.PixelScale * 50)
						{
							SayText((Item.IsNamePlural && Item.IsDivisible ? "These " : "This ") + Item.Name + (Item.IsNamePlural && Item.IsDivisible ? " are" : " is") + " boring!", 2f);
							DropItem();
						}
					}
				}
			}
			
			overrideZoneCheck = true;
			collidingEntity = Scene.CheckClosestCollision(this, "Interactable") as InteractableEntity;
			overrideZoneCheck = false;
			
			if(Behavior != EActorBehavior.FindObject)
				CheckWorldInteract();
			
			// The previous velocity is kept so that walk animations start only when DX changes
			// sign, not every frame.
			float DX = base.DX;
			switch(Behavior)
			{
			case EActorBehavior.Wander:
				Wander(secondsElapsed);
				break;
				
			case EActorBehavior.FindObject:
				FindObject(secondsElapsed);
				break;
				
			case EActorBehavior.FollowAndTalk:
				FollowAndTalk(secondsElapsed);
				break;
			}
			
			if(Behavior == EActorBehavior.Custom) return;
			
			base.DX += Acceleration * secondsElapsed;
			
			if(base.DX > 0f && DX <= 0f)
			{
				Animation.PlaySequence("WalkRight");
			}
			
			if(base.DX < 0f && DX >= 0f)
			{
				Animation.PlaySequence("WalkLeft");
			}
			
			if(base.DX == 0f)
			{
				if(Animation.CurrentSequence.Name != "Stand")
				{
					Animation.PlaySequence("Stand");
				}
			}
			
			// A closed side door is opened if allowed. Otherwise a finding actor restarts its
			// search, which clears visitedRooms.
			if(collidingEntity is SideDoor)
			{
				if(!(collidingEntity as SideDoor).Open)
				{
					if(CanOpenDoor(collidingEntity as SideDoor))
					{
						(collidingEntity as SideDoor).Interact(this);
					}
					else
					{
						// We can't open this door, figure out another way around
						if(Behavior == EActorBehavior.FindObject)
						{
							StartFindObject(targetObject, findAction);
						}
					}
				}
			}
		}
		
		private bool CanOpenDoor(SideDoor door)
		{
			// A null OpenAction means anyone may open the door.
			return (door.OpenAction == null || door.OpenAction(this));
		}
		
		private bool CanOpenDoor(Door door)
		{
			return (door.OpenAction == null || door.OpenAction(this));
		}
		
		public void DropItem()
		{
			if(Item != null)
			{
				Item.Drop(this, false);
				Item = null;
				itemInteractSeconds = 0f;
			}
		}
		
		public virtual void StartWander()
		{
			SwitchPose();
			Behavior = EActorBehavior.Wander;
			targetObject = null;
			DropItem();
		}
		
		private void Wander(float secondsElapsed)
		{
			// A small chance each update, drawn while wandering, to go looking for the player.
			if(Behavior == EActorBehavior.Wander && PixGame.Random.Next() < 0.0003f)
			{
				StartFindObject(AdventureGameState.Instance.Player);
				
				return;
			}
			
			if(secondsSinceAction > secondsToAction)
			{
				secondsSinceAction = 0f;
				// Next choice comes after 2 to 5 seconds.
				secondsToAction = 2f + PixGame.Random.Next() * 3f;
				
				// 60% of choices start walking, split evenly left and right; the other 40% stop,
				// may speak to a nearby player, and wait 2 seconds.
				if(PixGame.Random.Next() < 0.6f)
				{
					if(PixGame.Random.Next() < 0.5f)
					{
						Acceleration = RunSpeed;
					}
					else
					{
						Acceleration = -RunSpeed;
					}
				}
				else
				{
					Acceleration = 0f;
					
					if(Behavior == EActorBehavior.Wander && !Speaking && Room == AdventureGameState.Instance.CurrentRoom && GetDistance(AdventureGameState.Instance.Player) < PixGame.PixelScale * 50)
					{
						SaySomething();
					}
					
					secondsToAction = 2f;
				}
			}
			
			overrideZoneCheck = true;
			// Once 3 seconds have passed since the last interaction, a moving actor touching an
			// openable door has a 4% chance per update to go through it, dropping any item first.
			if(interactSeconds > 3f)
			{
				foreach(Door d in Room.Doors)
				{
					if(PixelCollision.CheckCollision(this, d) && CanOpenDoor(d))
					{
						if(DX != 0f && PixGame.Random.Next() < 0.04f)
						{
							DropItem();
							d.Interact(this);
							Acceleration = 0f;
							secondsSinceAction = 0f;
							secondsToAction = 1f;
						}
						
						break;
					}
				}
			}
			
			overrideZoneCheck = false;
		}
		
		private void CheckWorldInteract()
		{
			if(collidingEntity != null)
			{
				if(interactSeconds > 1f && Room == AdventureGameState.Instance.Player.Room)
				{
					if(!(collidingEntity is Door) && !(collidingEntity is SideDoor))
					{
						if(PixGame.Random.Next() < 0.04f)
						{
							SwitchPose();
							collidingEntity.Interact(this);
							Acceleration = 0f;
							interactSeconds = 0f;
						}
					}
				}
			}
		}
		
		private float lastTargetX;
		private Room lastTargetRoom;
		
		private void FollowAndTalk(float secondsElapsed)
		{
			float targetX = 0f;
			
			// Tracking is lost when the target stands on a different floor line or zone. If the
			// actor is still in the room where it last saw the target, it pauses and searches
			// again; otherwise it walks to the last seen X.
			if(targetObject.BoundingBox.Bottom != BoundingBox.Bottom || Room.Zone != targetObject.Room.Zone)
			{
				// Try to find them again real quick!
				
				if(Room == lastTargetRoom)
				{
					idleSeconds = 0.5f;
					StartFindObject(targetObject, findAction);
					
					return;
				}
				
				targetX = lastTargetX;
			}
			else
			{
				lastTargetX = targetObject.X;
				lastTargetRoom = targetObject.Room;
				
				// Try and keep about 10 pixels away from their side
				if(targetObject.DX > 0f)
				{
					// moving right, get left side
					targetX = targetObject.X - (PixGame.PixelScale * 10);
				}
				else
				{
					// moving left or standing still, get right side
					targetX = targetObject.BoundingBox.Right + (PixGame.PixelScale * 10);
				}
				
				if(!Speaking && PixGame.Random.Next () < 0.01f)
				{
					SaySomething();
				}
				
				if(PixGame.Random.Next() < 0.001f)
				{
					// Only Behavior changes here; targetObject stays set.
					Behavior = EActorBehavior.Wander;
				}
			}
			
			// A 5-scaled-pixel dead zone stops the actor from oscillating around targetX.
			if(Math.Abs(X - targetX) < PixGame.PixelScale * 5)
			{
				Acceleration = 0f;
			}
			else
			{
				if(X < targetX)
				{
					Acceleration = RunSpeed;
				}
				else
				{
					Acceleration = -RunSpeed;
				}
			}
		}
		
		protected virtual void SaySomething()
		{
			if(AdventureGameState.Instance.Player.Speaking || !AdventureGameState.Instance.Player.CanMove || !AdventureGameState.Instance.Player.Visible)
				return;
			
			if(sayTextBucket.ChooseCount() == 0) return;
			
			string toSay = null;
			
			if(toSay == null) // Oooh, just have to pick something!
			{
				toSay = sayTextBucket.Choose ();
			}
			
			SayText(toSay);
		}

		private Dictionary<Room, bool> visitedRooms = new Dictionary<Room, bool>();
		private bool needExit = false;
		private bool foundTarget = false;
		
		public void StartFindObject(RoomObject target)
		{
			StartFindObject(target, null);
		}
		
		private Door desiredDoor = null;
		private float desiredPosition;
		private System.Action findAction = null;
		
		/// <summary>
		/// Clears visitedRooms and marks the current room visited so that FindExit will not route
		/// back into it. needExit makes the next FindObject call plan an exit.
		/// </summary>
		public void StartFindObject(RoomObject target, System.Action findAction)
		{
			foundTarget = false;
			
			targetObject = target;
			this.findAction = findAction;
			Behavior = EActorBehavior.FindObject;
			
			visitedRooms.Clear();
			needExit = true;
			
			visitedRooms[Room] = true;
			
			DropItem();
		}
		
		private void FindObject(float secondsElapsed)
		{
			// In the target's room, a player target counts as found at once; otherwise the actor
			// walks toward the target's MidX.
			if(!foundTarget &&Room == targetObject.Room)
			{
				if(targetObject is AdventurePlayer)
				{
					FoundTarget(targetObject);
					return;
				}
				
				desiredPosition = targetObject.MidX;
			}
			
			if(needExit)
			{
				FindExit();
			}
			
			// While heading for a chosen door, touching it passes the actor through. needExit and
			// a half-second idle then make it plan again in the new room.
			if(desiredDoor != null)
			{
				overrideZoneCheck = true;
				
				foreach(Door d in Room.Doors)
				{
					if(d == desiredDoor)
					{
						if(PixelCollision.CheckCollision(this, d))
						{
							desiredDoor = null;
							d.Interact(this);
							needExit = true;
							overrideZoneCheck = false;
							idleSeconds = 0.5f;
							return;
						}
					}
				}
				
				overrideZoneCheck = false;
			}
			else if(Math.Abs(MidX - desiredPosition) < PixGame.PixelScale * 2)
			{
				if(Room == targetObject.Room)
				{
					FoundTarget(targetObject);
				}
				else
				{
					if(foundTarget)
					{
						StartWander();
					}
					else
						needExit = true;
				}
				return;
			}
			
			if(desiredPosition < MidX)
			{
				Acceleration = -RunSpeed;
			}
			else
			{
				Acceleration = RunSpeed;
			}
		}

		protected virtual void FoundTarget(RoomObject target)
		{
			foundTarget = true;
			needExit = false;
			
			secondsSinceAction = 0f;
			secondsToAction = 0f;
			
			interactSeconds = 0f;
			
			Acceleration = 0f;
			
			if(targetObject is AdventurePlayer)
				Behavior = EActorBehavior.FollowAndTalk;
			else
				StartWander();
				
			// findAction runs after the new behaviour is set.
			if(findAction != null)
				findAction();
		}
		
		private bool RoomIsValid(Room room)
		{
			return !visitedRooms.ContainsKey(room);
		}
		
		private void FindExit()
		{
			// searchedRooms is cleared once per call, not per candidate, so a room explored for an
			// earlier exit is not explored again for later ones.
			needExit = false;
			searchedRooms.Clear();
			
			float closestDesiredDistance = float.MaxValue;
			
			Room foundRoom = null;
			float foundDesiredPosition = 0f;
			
			// Candidates are ranked by the distance from their arrival point to the target's X and
			// bottom.
			Vector2 targetPos = new Vector2(targetObject.X, targetObject.BoundingBox.Bottom);
			
			float desiredDistance;
			foreach(Door d in Room.Doors)
			{
				if(d.OtherDoor == null)
					continue;
				
				if(!CanOpenDoor(d))
					continue;
				
				if(RoomIsValid(d.OtherDoor.Room) && CanReachTargetFromRoom(d.OtherDoor.Room))
				{
					desiredDistance = Vector2.Distance(new Vector2(d.OtherDoor.X, d.OtherDoor.BoundingBox.Bottom), targetPos);
					if(desiredDistance < closestDesiredDistance)
					{
						closestDesiredDistance = desiredDistance;
						desiredDoor = d;
						// The actor aims at the near edge of the door: its right side if the door
						// is to the left, otherwise its X.
						if(d.MidX < MidX)
						{
							foundDesiredPosition = d.BoundingBox.Right;
						}
						else
						{
							foundDesiredPosition = d.X;
						}
						foundRoom = d.OtherDoor.Room;
					}
				}
			}
			
			if(Room.HasLeftExit)
			{
				if(RoomIsValid(Room.GetRoomToLeft()) && CanReachTargetFromRoom(Room.GetRoomToLeft()))
				{
					desiredDistance = Vector2.Distance(new Vector2(Room.StartX, Room.FloorMid), targetPos);
					if(desiredDistance < closestDesiredDistance)
					{
						closestDesiredDistance = desiredDistance;
						desiredDoor = null;
						// The goal sits a full actor width plus 2 scaled pixels past the left
						// edge, so the actor leaves the room completely.
						foundDesiredPosition = Room.StartX - Width - PixGame.PixelScale * 2;
						foundRoom = Room.GetRoomToLeft();
					}
				}
			}
			
			if(Room.HasRightExit)
			{
				if(RoomIsValid(Room.GetRoomToRight()) && CanReachTargetFromRoom(Room.GetRoomToRight()))
				{
					desiredDistance = Vector2.Distance(new Vector2(Room.EndX, Room.FloorMid), targetPos);
					if(desiredDistance < closestDesiredDistance)
					{
						closestDesiredDistance = desiredDistance;
						desiredDoor = null;
						foundDesiredPosition = Room.EndX + PixGame.PixelScale * 2;
						foundRoom = Room.GetRoomToRight();
					}
				}
			}
			
			if(foundRoom != null)
			{
				desiredPosition = foundDesiredPosition;
				// The chosen room is marked visited at once, so later plans will not return to it.
				visitedRooms[foundRoom] = true;
			}
			else
				StartFindObject(targetObject, findAction);
		}
		
		private Dictionary<Room, bool> searchedRooms = new Dictionary<Room, bool>();
		private bool CanReachTargetFromRoom(Room room)
		{
			// A room counts as reachable when it is the target's room, or when an openable door or
			// side exit leads on to the target's room through rooms not yet visited or searched.
			if(room == targetObject.Room)
				return true;
			
			searchedRooms[room] = true;
			
			foreach(Door d in room.Doors)
			{
				if(d.OtherDoor == null)
					continue;
				
				if(!CanOpenDoor(d))
					continue;
				
				if(RoomIsValid(d.OtherDoor.Room) && !searchedRooms.ContainsKey(d.OtherDoor.Room))
				{
					if(CanReachTargetFromRoom(d.OtherDoor.Room))
						return true;
				}
			}
			
			if(room.HasLeftExit)
			{
				Room r = room.GetRoomToLeft();
				
				if(RoomIsValid(r) && !searchedRooms.ContainsKey(r))
				{
					if(CanReachTargetFromRoom(r))
						return true;
				}
			}
			
			if(room.HasRightExit)
			{
				Room r = room.GetRoomToRight();
				
				if(RoomIsValid(r) && !searchedRooms.ContainsKey(r))
				{
					if(CanReachTargetFromRoom(r))
						return true;
				}
			}
			
			return false;
		}
	}
}

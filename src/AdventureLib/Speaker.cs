using System;
using System.Linq;
using PixelEngine;

namespace AdventureLib
{
	/// <summary>
	/// A speaker is an object that can speak dialog.
	/// </summary>
	public class Speaker : InteractableEntity
	{
		private float textSeconds;
		private float textSecondsSoFar;
		private Action endAction;
		private bool speaking;
		private TextBubble textBubble;
		private float speechXOffset;
		private float speechYOffset;

		/// <summary>
		/// Returns true when the speaker is in a dialog.
		/// </summary>
		public bool Speaking
		{
			get { return speaking; }
			private set { speaking = value; }
		}

		/// <summary>
		/// The Textbubble this speaker speaks words on.
		/// </summary>
		public TextBubble TextBubble
		{
			get { return textBubble; }
			private set { textBubble = value; }
		}

		/// <summary>
		/// The distance in pixels along the X axis from the origin to the PixGame.PixelScale
		/// that the speech should display.
		/// </summary>
		public float SpeechXOffset
		{
			get { return speechXOffset; }
			set { speechXOffset = value; }
		}

		/// <summary>
		/// The distance in pixels along the Y axis from the origin to the PixGame.PixelScale
		/// that the speech should display.
		/// </summary>
		public float SpeechYOffset
		{
			get { return speechYOffset; }
			set { speechYOffset = value; }
		}

		/// <summary>
		/// Returns a new Speaker.
		/// </summary>
		public Speaker()
		{
			this.TextBubble = new TextBubble();
			this.TextBubble.Text.Color = PixColor.White;
			Speaking = false;
		}

		public override void AddedToGame()
		{
			base.AddedToGame();
			// The bubble text is given the scene only once this speaker has been added to the
			// game.
			TextBubble.Text.SetScene(Scene);
		}

		/// <summary>
		/// Displays the given text above the speaker for an amount
		/// of seconds based on the text's length.
		/// </summary>
		/// <param name="text">What the player should speak.</param>
		public void SayText(String text)
		{
			// Null lasts 3 s. Otherwise one second per 12 characters with a floor of 2: 12 chars
			// give 2 s, 60 chars give 5 s.
			SayText(text, text == null ? 3 : Math.Max(2, text.Length / 12.0f));
		}

		public void SayText(String text, float seconds)
		{
			SayText(text, seconds, null);
		}

		public virtual void SayText(String text, float seconds, Action endAction)
		{
			// A refused call is dropped entirely, so its endAction never runs.
			if (!CanSpeak()) return;
			this.endAction = endAction;
			this.TextBubble.SetText(text);
			Speaking = true;
			textSeconds = seconds;
			textSecondsSoFar = 0;
		}

		public virtual bool CanSpeak()
		{
			// The player can always speak. Others must be in the current zone, and the room found
			// at their MidX and the player's height must be the current room.
			if (this is AdventurePlayer) return true;
			if (AdventureGameState.Instance.CurrentRoom == null) return false;
			if (Room.Zone != AdventureGameState.Instance.CurrentRoom.Zone) return false;
			if (AdventureGameState.Instance.GetContainingRoom(Room.Zone, MidX, AdventureGameState.Instance.Player.MidY) !=
				AdventureGameState.Instance.CurrentRoom) return false;
			return true;
		}

		public override void Update(float secondsElapsed)
		{
			base.Update(secondsElapsed);
			if (Speaking)
			{
				// Losing the ability to speak ends the speech without endAction, unless its time
				// also runs out in this same frame.
				if (!CanSpeak())
				{
					Speaking = false;
				}
				textSecondsSoFar += secondsElapsed;
				if (textSecondsSoFar > textSeconds)
				{
					Speaking = false;
					if (endAction != null) endAction();
				}
			}
		}

		public override void Draw()
		{
			base.Draw();
			if (Speaking)
			{
				this.TextBubble.XCenter = MidX + speechXOffset;
				// The bubble's bottom sits one scaled pixel above the speaker's top, shifted by
				// the speech offsets.
				this.TextBubble.YBottom = Y - PixGame.PixelScale + speechYOffset;
				TextBubble.Draw();
			}
		}
	}
}

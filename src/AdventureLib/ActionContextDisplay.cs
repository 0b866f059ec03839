/*
 * Shows a vertical panel with two bordered touch buttons, item above interact, each led by a label
 * picked by input type: a key hint, a gamepad image or a touch caption. SetText decides which
 * buttons show and whether the panel as a whole should be visible, and requests a UI layout update
 * only when the text really changed. DrawContents then fades the panel in from alpha 0 after a
 * short pause of skipped frames. Hiding happens at once, with no fade out.
 */
using System;
using System.Linq;
using PixelEngine;

namespace AdventureLib
{
	public class ActionContextDisplay : VerticalStack
	{
		private HorizontalStack interactDisplay;
		private HorizontalStack itemDisplay;
		private TextBlock interactText;
		private TextBlock itemText;
		private BorderedTouchButton interactButton;
		private BorderedTouchButton itemButton;
		private bool desiredVisible;
		/// <summary>
		/// Alpha gained per second; at 5 a fade from 0 to 1 takes 0.2 seconds.
		/// </summary>
		private float fadeSpeed;
		/// <summary>
		/// Count of DrawContents calls still to skip after the panel is shown, counted down there.
		/// </summary>
		private int supressFrames;

		public ActionContextDisplay(PixFont font, PixColor labelColor, PixColor textColor, EActionContextDisplayType displayType)
		{
			fadeSpeed = 5;
			supressFrames = 0;
			// Starts hidden and fully transparent; only SetText with a non-empty string makes it
			// visible.
			Visible = desiredVisible = false;
			Alpha = 0;

			itemDisplay = new HorizontalStack();
			switch (displayType)
			{
				case EActionContextDisplayType.Keyboard:
					itemDisplay.Children.Add(new TextBlock() { Text = "[z] ", Font = font, TextColor = labelColor });
					break;
				case EActionContextDisplayType.GamePad:
					itemDisplay.Children.Add(new ImageElement() { Image = PixGame.InputManager.GetInputImage("Item"), HorizontalAlignment = EHorizontalAlignment.Middle, VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = 5 });
					break;
				case EActionContextDisplayType.Touch:
					itemDisplay.Children.Add(new TextBlock() { Text = "[Item] ", Font = font, TextColor = labelColor });
					break;
			}
			itemText = new TextBlock() { Font = font, TextColor = textColor, HorizontalAlignment = EHorizontalAlignment.Middle, VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = 5 };
			itemDisplay.Children.Add(itemText);
			itemDisplay.HorizontalPadding = TextTouchButton.DefaultTextHorizontalPadding;
			itemDisplay.VerticalPadding = TextTouchButton.DefaultTextVerticalPadding;
			itemButton = new BorderedTouchButton("Item", itemDisplay);
			itemButton.Visible = false;
			this.Children.Add(itemButton);

			interactDisplay = new HorizontalStack();
			switch (displayType)
			{
				case EActionContextDisplayType.Keyboard:
					interactDisplay.Children.Add(new TextBlock() { Text = "[x] ", Font = font, TextColor = labelColor });
					break;
				case EActionContextDisplayType.GamePad:
					interactDisplay.Children.Add(new ImageElement() { Image = PixGame.InputManager.GetInputImage("Interact"), HorizontalAlignment = EHorizontalAlignment.Middle, VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = 5 });
					break;
				case EActionContextDisplayType.Touch:
					interactDisplay.Children.Add(new TextBlock() { Text = "[Interact] ", Font = font, TextColor = labelColor });
					break;
			}
			interactText = new TextBlock() { Font = font, TextColor = textColor, HorizontalAlignment = EHorizontalAlignment.Middle, VerticalAlignment = EVerticalAlignment.Middle, HorizontalPadding = 5 };
			interactDisplay.Children.Add(interactText);
			interactDisplay.HorizontalPadding = TextTouchButton.DefaultTextHorizontalPadding;
			interactDisplay.VerticalPadding = TextTouchButton.DefaultTextVerticalPadding;
			interactButton = new BorderedTouchButton("Interact", interactDisplay);

			interactButton.Visible = false;
			this.Children.Add(interactButton);
		}

		/// <summary>
		/// Null and empty count as equal, so passing null over an empty text block is not a change;
		/// other strings are compared ordinally.
		/// </summary>
		private bool CompareString(String s1, String s2)
		{
			if (String.IsNullOrEmpty(s1))
			{
				return String.IsNullOrEmpty(s2);
			}
			else
			{
				return String.Equals(s1, s2);
			}
		}

		public void SetText(String interact, String item)
		{
			// Nothing below runs when both texts are unchanged, so repeated calls with the same
			// text neither restart the fade nor force a new layout.
			if (!CompareString(interact, interactText.Text) || !CompareString(item, itemText.Text))
			{
				interactText.Text = interact;
				itemText.Text = item;
				interactButton.Visible = !String.IsNullOrEmpty(interactText.Text);
				itemButton.Visible = !String.IsNullOrEmpty(itemText.Text);
				desiredVisible = interactButton.Visible || itemButton.Visible;
				if (desiredVisible)
				{
					// Only a hidden panel restarts its fade; a text change while already shown
					// keeps the current alpha.
					if (!Visible)
					{
						Alpha = 0;
						Visible = true;
						supressFrames = 2;
					}
				}
				else
				{
					Visible = false;
				}
				PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
			}
		}

		protected override void DrawContents()
		{
			// While frames are suppressed, base.DrawContents is not called, so no child is drawn.
			if (supressFrames > 0)
			{
				supressFrames--;
			}
			else
			{
				if (desiredVisible)
				{
					if (this.Alpha < 1)
					{
						// At 60 frames per second SecondsElapsed is about 0.0167, adding about
						// 0.083 per frame, so alpha reaches 1 after about 12 frames; Math.Min
						// clamps the last step.
						this.Alpha = Math.Min(this.Alpha + PixGame.Instance.SecondsElapsed * fadeSpeed, 1);
						this.UpdateContentLayout();
					}
				}
				base.DrawContents();
			}
		}
	}
}

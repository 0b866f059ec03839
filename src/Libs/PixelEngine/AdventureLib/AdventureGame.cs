/*
 * Sets up the adventure game: it stores touch-support flags, binds named input actions to gamepad
 * buttons, and sets button images and text-button padding. It also sends pause and purchase events
 * to the pause menu state. If control is lost while an AdventureGameState is current, the
 * PauseMenu state is pushed. PurchaseGame raises a flag before handing off to the base class.
 * GamePurchased passes that flag to the PauseMenu state and then clears it, so the menu learns
 * whether the purchase began through PurchaseGame.
 */
using System.Text;
using Sce.PlayStation.Core.Input;
using PixelEngine;

namespace AdventureLib
{
	public class AdventureGame : PixGame
	{
		/// <summary>
		/// The `as` cast makes this null when the running PixGame is not an AdventureGame.
		/// </summary>
		public static AdventureGame Instance { get { return PixGame.Instance as AdventureGame; } }
		
		public const float DefaultBloomSaturation = 1.25f;
		public const float DefaultBaseSaturation = 1.0f;
		public const float DefaultBloomThreshold = 0.7f;
		public const float DefaultBloomBlur = 3f;

		public bool BloomEnabled { get; set; }
		
		private bool purchaseRequested = false;
		
		public AdventureGame (int screenWidth, int screenHeight, bool supportsTouch, bool isTouchOnly) : base (screenWidth, screenHeight)
		{
			PixGameBase.SupportsTouch = supportsTouch;
			PixGameBase.IsTouchOnly = isTouchOnly;
		}
		
		public override void Initialize ()
		{
			base.Initialize ();
		}
		
		public override void LoadContent ()
		{
			base.LoadContent ();
		}
		
		protected void ConfigureInput ()
		{
			PixGameBase.InputManager.AddDefaultMappings ();
			PixGameBase.InputManager.AddMapping ("Interact", new ButtonMapping (PSMHost.YesButton));
			PixGameBase.InputManager.AddMapping ("Item", new ButtonMapping (GamePadButtons.Square));
			PixGameBase.InputManager.AddMapping ("ShowPauseMenu", new ButtonMapping (GamePadButtons.Start));
			
			// All three of these actions are bound to the same Triangle button.
			PixGameBase.InputManager.AddMapping ("PurchaseGame", new ButtonMapping (GamePadButtons.Triangle));
			PixGameBase.InputManager.AddMapping ("VisitWebsite", new ButtonMapping (GamePadButtons.Triangle));
			PixGameBase.InputManager.AddMapping ("MoreGames", new ButtonMapping (GamePadButtons.Triangle));
			
			PixGameBase.InputManager.SetButtonImage (GamePadButtons.Cross, GetImage ("ButtonCross"));
			PixGameBase.InputManager.SetButtonImage (GamePadButtons.Circle, GetImage ("ButtonCircle"));
			PixGameBase.InputManager.SetButtonImage (GamePadButtons.Square, GetImage ("ButtonSquare"));
			PixGameBase.InputManager.SetButtonImage (GamePadButtons.Triangle, GetImage ("ButtonTriangle"));
			
			PixUI.DefaultPressedNinePatch = GetImage ("ButtonPressed");
			PixUI.DefaultUnpressedNinePatch = GetImage ("ButtonUnpressed");
			
			float hpad;
			float vpad;
			
			// Only the measured height of "Yy" is used, and both paddings derive from it: a
			// 20-pixel line gives 10 horizontal and 8 vertical padding.
			DefaultFont.MeasureString (new System.Text.StringBuilder ("Yy"), out hpad, out vpad);
			
			TextTouchButton.DefaultTextHorizontalPadding = vpad * 0.5f;
			TextTouchButton.DefaultTextVerticalPadding = vpad * 0.4f;
		}
		
		public void ShowPauseMenu ()
		{
			// Pressed buttons are cleared first, so a press made before the menu opens is not seen
			// by the pause menu state.
			PixGameBase.InputManager.ClearPressed ();
			PixGame.Instance.PushGameState ("PauseMenu", false);
		}
		
		public void ShowMoreGames()
		{
			PixGame.Instance.ShowCompanyInStore ();
		}
		
		public override void LostControl ()
		{
			// Yes, we always want a menu now...
			if (CurrentGameState is AdventureGameState) {
				ShowPauseMenu ();
			}
			
			base.LostControl ();
		}
		
		public override void PurchaseGame ()
		{
			// Set before the base call so the flag is already true if the purchase callback
			// arrives.
			purchaseRequested = true;
			
			base.PurchaseGame ();
		}
		
		public override void GamePurchased ()
		{
			// Requires a state named PauseMenu that is a PauseMenuState. The flag is reset
			// afterwards, so only one purchase reads it as requested.
			base.GamePurchased ();
			
			(GetGameState ("PauseMenu") as PauseMenuState).GamePurchased (purchaseRequested);
			
			purchaseRequested = false;
		}
		
		public override void Draw ()
		{
			base.Draw ();
		}
	}
}

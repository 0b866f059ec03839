/*
 * Builds a plain room object directly from one named texture.
 */
using PixelEngine;

namespace AdventureLib
{
	public class SimpleObject : RoomObject
	{
		#region Constructor

		public SimpleObject(string textureName)
		{
			InitializeFromSimpleImage(textureName);
		}

		#endregion
	}
}

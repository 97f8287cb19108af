namespace Network
{
	public class MapCoordinates
	{
		public static int TileX
		{
			get
			{
				return Game.GameBootstrap.Connection.X / GameState.TileSize;
			}
		}

		public static int TileY
		{
			get
			{
				return Game.GameBootstrap.Connection.Y / GameState.TileSize;
			}
		}
	}
}

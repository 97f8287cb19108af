namespace Network
{
	public class MapCoordinates
	{
		public static int TileX
		{
			get
			{
				return Game.GameBootstrap.Connection.Health / GameState.TileSize;
			}
		}

		public static int TileY
		{
			get
			{
				return Game.GameBootstrap.Connection.MaxHealth / GameState.TileSize;
			}
		}
	}
}

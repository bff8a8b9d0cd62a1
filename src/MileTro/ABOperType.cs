/*
 * Named integer constants: DONT_UNLOAD is 1, and the other seven are even values from 2 to 16.
 */
namespace MileTro
{
	public class ABOperType
	{
		public const int DONT_UNLOAD = 1;
		public const int GAMEOBJECT	 = 2;
		public const int FONT		 = 4;
		public const int TEXTURE	 = 6;
		public const int SHADER	     = 8;
		public const int SCENE		 = 12;
		public const int CONTROLLER  = 14;
        public const int AUDIO       = 16;
	}
}

/*
 * Holds one lamp text row with id, group and description.
 */
namespace Game.Config
{
	public class LampInfo
	{
		public int id { get; set; }
		public int group { get; set; }
		public string desc { get; set; }

	}
}

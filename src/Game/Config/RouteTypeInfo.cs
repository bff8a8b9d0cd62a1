/*
 * Holds one route row that matches a route id to destination, description and dialog text.
 */
namespace Game.Config
{
	public class RouteTypeInfo
	{
		public int route_id { get; set; } // 路线ID
		public string destination { get; set; }// 目的地
		public string desc { get; set; }// 描述
		public string route_Dlg { get; set; } //对应路线ID
	}
}

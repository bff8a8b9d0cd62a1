// Stand-in for the Unity SQLite plug-in's DataTable: a query's rows, read as Rows[i][column].
/// <summary>
/// The rows a query gave.
/// </summary>
public class DataTable : System.Data.DataTable
{
}

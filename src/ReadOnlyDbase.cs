/*
 * Dbase that is filled by importing the given Dbase when it is built.
 */
using Swift;
using Swift.Lib;//需要使用命名空间

public class ReadOnlyDbase : Dbase
{
    public  ReadOnlyDbase(Dbase db)
    {
        ImportDbase(db);
    }
}

/*
 * RedPointChecker502 never lights up: DoCheck returns false whatever db holds.
 */
using Swift.Lib;

public class RedPointChecker502 : RedPointChecker
{
    public RedPointChecker502(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        return false;
    }
}

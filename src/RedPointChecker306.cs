/*
 * RedPointChecker306 never lights up: DoCheck returns false for any input.
 */
using Swift.Lib;
using Game.Config;

public class RedPointChecker306 : RedPointChecker
{
    public RedPointChecker306(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        return false;
    }
}

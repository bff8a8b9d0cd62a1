using Game.Config;
using Swift.Lib;
using DraroTia;
using Swift;

//红点Checker
public class rpChecker
{
}

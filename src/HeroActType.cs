/*
 * Defines the action keys for hero animations: Enter, Attack, Inhurt and Heal.
 */
using UnityEngine;
using Swift.Lib;

public class HeroActType
{
    public const int Enter = 1;
    public const int Attack = 2;
    public const int Inhurt = 3;
    public const int Heal = 4;
}

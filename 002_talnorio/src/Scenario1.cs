/*
 * Scenario1 is a Singleton subclass that adds no members of its own.
 */
using talnorio.Battle;
using talnorio.Battle.Data;
using talnorio.Battle.Skill;
using talnorio.Global;
using talnorio.Global.Tutorial;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

public class Scenario1 : Singleton<Scenario1>
{
}

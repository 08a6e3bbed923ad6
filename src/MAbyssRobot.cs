/*
 * Uses the shared monster robot behaviour unchanged and adds no members.
 */
using SeldaDex.Services;
using SeldaDex.Utils;
using UnityEngine;

public class MAbyssRobot : BaseMonsterRobot
{
}

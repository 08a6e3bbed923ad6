using SeldaDex.Enum;
using SeldaDex.Events;
using SeldaDex.Modifiers;
using SeldaDex.Networks;
using SeldaDex.Services;
using SeldaDex.Utils;
using UnityEngine;

/// <summary>
/// Adds nothing to BaseMonsterRobot.
/// </summary>
public class MAbyssRobot : BaseMonsterRobot
{
}

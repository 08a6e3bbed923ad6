using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MonsterTests
    {
        [Theory]
        [InlineData("MonsterSkeleton", 0)]
        [InlineData("MonsterGoblin", 6)]
        [InlineData("MonsterGhoul", 16)]
        [InlineData("MonsterCerberus", 23)]
        [InlineData("MonsterLich", 30)]
        [InlineData("MonsterBarlog", 34)]
        [InlineData("MonsterAbyss", 46)]
        public void MonsterFindsThePlayerAndHurtsIt(string actor, int template)
        {
            Play.ToArena();
            Play.SpawnPlayer(Vector2.zero, WeaponConfig.WEAPON_TYPE_SWORD);
            float health = GameSystem.Instance.dynamicData.GetPlayerHealth();
            BaseMonsterController monster = Play.SpawnMonster(actor, template, new Vector2(4, 0));
            Assert.True(Play.RunUntil(() => GameSystem.Instance.dynamicData.GetPlayerHealth() < health, 20));
        }
    }
}

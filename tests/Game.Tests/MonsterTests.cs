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
    
        [Fact]
        public void AGunMonsterSpawnedInReachHasItsWeaponBeforeItsFirstAttack()
        {
            Play.ToGuideStage();
            var log = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            System.Console.SetOut(log);
            BaseMonsterController goblin = Play.SpawnMonster("MonsterGoblin", 10, (Vector2)Play.Player().transform.position + new Vector2(1.5f, 0), "0");
            EngineHost.RunFrame();
            EngineHost.RunFrame();
            System.Console.SetOut(console);
            Assert.DoesNotContain("[Exception]", log.ToString());
            Assert.NotNull(goblin.GetComponentInChildren<WeaponAnimController>());
        }

        static string RobotState(BaseMonsterController monster) => monster.GetComponent<BaseMonsterRobot>().CurrentState?.ToString();

        static GameObject Wall(Vector2 at, Vector2 size)
        {
            var wall = new GameObject("Wall") { layer = LayerMask.NameToLayer("StageStructure") };
            wall.transform.position = at;
            wall.AddComponent<BoxCollider2D>().size = size;
            return wall;
        }

        [Theory]
        [InlineData(3.5f, false, true)]
        [InlineData(3.5f, true, false)]
        [InlineData(8f, false, false)]
        public void DetectionNeedsRangeAndALineOfSight(float distance, bool wall, bool chases)
        {
            Play.ToArena();
            Play.SpawnPlayer(Vector2.zero, WeaponConfig.WEAPON_TYPE_SWORD);
            if (wall) Wall(new Vector2(distance / 2, 0), new Vector2(0.5f, 6));
            BaseMonsterController monster = Play.SpawnMonster("MonsterSkeleton", 0, new Vector2(distance, 0), "0");
            bool chased = Play.RunUntil(() => RobotState(monster) == "Chase", 2);
            Assert.Equal(chases, chased);
        }

        [Fact]
        public void MonsterDiesThroughItsDieStateAndDrops()
        {
            Play.ToArena();
            Play.SpawnPlayer(Vector2.zero, WeaponConfig.WEAPON_TYPE_SWORD);
            BaseMonsterController monster = Play.SpawnMonster("MonsterGoblin", 6, new Vector2(6, 6), "0");
            Play.Wait(0.2f);
            monster.TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            Assert.True(Play.RunUntil(() => !monster, 3));
            Assert.NotEmpty(Object.FindObjectsOfType<ResPickup>());
        }

        [Fact]
        public void DummyShowsTheHitsAndNeverDies()
        {
            Play.ToArena();
            Play.SpawnPlayer(Vector2.zero, WeaponConfig.WEAPON_TYPE_SWORD);
            var manager = SeldaDex.ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
            GameObject dummy = Object.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(new SeldaDex.Services.ResourceURI("DummyActor")), manager.transform);
            dummy.transform.position = new Vector3(1.5f, 0);
            dummy.GetComponent<DummyController>().SetupDummyType(0);
            var shown = new System.Collections.Generic.List<string>();
            GameSystem.Instance.broadcastService.RegisterReceiver(this, new SeldaDex.Services.Broadcast.BroadcastFilter("StageInfoTextShow"),
                m => { if (m.GetIntegerExtra("EnemyObjectID") == dummy.GetInstanceID()) shown.Add(m.GetStringExtra("StageInfoText")); });
            Play.AimAt(new Vector2(3, 0));
            Play.Hold("LeftAttack", 0.2f);
            dummy.GetComponent<DummyController>().TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            Play.Wait(1);
            GameSystem.Instance.broadcastService.UnregisterReceivers(this);
            Assert.True(shown.Count >= 2);
            Assert.True(dummy && dummy.GetComponent<DummyController>().GetAlive());
        }

        [Fact]
        public void PathArrivesOnALaterFrame()
        {
            Play.ToArena();
            var seeker = new GameObject("Seeker").AddComponent<Pathfinding.Seeker>();
            Pathfinding.Path delivered = null;
            seeker.StartPath(Vector3.zero, new Vector3(3, 4), p => delivered = p);
            Assert.Null(delivered);
            Play.Wait(0.1f);
            Assert.Equal(new Vector3(3, 4), delivered.vectorPath[delivered.vectorPath.Count - 1]);
        }
    
        [Fact]
        public void CerberusAlertsTheMonstersAroundItWhileChasing()
        {
            Play.ToArena();
            Play.SpawnPlayer(Vector2.zero, WeaponConfig.WEAPON_TYPE_SWORD);
            Play.SpawnMonster("MonsterCerberus", 23, new Vector2(10, 0), "0");
            BaseMonsterController skeleton = Play.SpawnMonster("MonsterSkeleton", 0, new Vector2(12, 0), "0");
            Assert.True(Play.RunUntil(() => RobotState(skeleton) == "Chase", 3));
        }

        [Fact]
        public void AbyssSlowsWhoIsNearItByDistance()
        {
            Play.ToArena();
            Play.SpawnPlayer(new Vector2(-20, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            TargetBody near = TargetBody.Place(new Vector2(2, 0), "Player", "Player");
            Play.SpawnMonster("MonsterAbyss", 46, Vector2.zero, "0");
            Play.Wait(1);
            Assert.InRange(near.slowRate, 0.3f, 0.7f);
        }

        [Fact]
        public void LichLingersAsASoulUntilThePlayerBreaksIt()
        {
            Play.ToArena();
            Play.SpawnPlayer(Vector2.zero, WeaponConfig.WEAPON_TYPE_SWORD);
            BaseMonsterController lich = Play.SpawnMonster("MonsterLich", 30, new Vector2(0.6f, 0), "0");
            Play.Wait(0.2f);
            lich.TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            Play.Wait(3);
            Assert.True(lich);
            Play.Hold("Interact", 0.1f);
            lich.TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            Assert.True(Play.RunUntil(() => !lich, 5));
        }
    }
}

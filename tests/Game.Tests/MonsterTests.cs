/*
 * Spawns each monster kind near the player on the guide stage and checks its sight, damage, weapon
 * level, death and drops, and the behaviour of a few kinds. Results are read from player health,
 * the monster robot's state name and damage broadcasts. Every test starts from Stage(), which
 * loads the guide stage, walks the player off its spawn point and returns where it stands.
 * Monsters are placed by offset from that point. Checks that wait on game time go through
 * Play.RunUntil with a time limit, so a monster that never acts fails the test instead of stalling
 * it.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MonsterTests
    {
        /// <summary>The guide stage, the player a step off its spawn point (monsters chase no one
        /// onto a stage object's tile); gives the player's place.</summary>
        static Vector2 Stage()
        {
            // Loading the stage first means the positions and readings that follow do not depend
            // on an earlier test.
            Play.ToGuideStage();
            Play.Walk(Vector2.down, 0.5f);
            // The short wait lets the walk come to rest before the position is read.
            Play.Wait(0.3f);
            return Play.Player().transform.position;
        }

        [Theory]
        [InlineData("MonsterSkeleton", 0, 0, 4)]
        [InlineData("MonsterGoblin", 6, 0, 4)]
        [InlineData("MonsterGhoul", 16, 0, 4)]
        // The cerberus looks 12 units: from the east wall it still sees the player.
        [InlineData("MonsterCerberus", 23, 11, 0)]
        [InlineData("MonsterLich", 30, 0, 4)]
        [InlineData("MonsterBarlog", 34, 0, 4)]
        [InlineData("MonsterAbyss", 46, 0, 4)]
        public void MonsterFindsThePlayerAndHurtsIt(string actor, int template, float x, float y)
        {
            Vector2 at = Stage();
            // Health is read before the spawn, so any drop afterwards can only come from the
            // monster.
            float health = GameSystem.Instance.dynamicData.GetPlayerHealth();
            Play.SpawnMonster(actor, template, at + new Vector2(x, y));
            // The offset (x, y) is taken from the player. The monster has 20 to find the player
            // and lower its health.
            Assert.True(Play.RunUntil(() => GameSystem.Instance.dynamicData.GetPlayerHealth() < health, 20));
        }

        [Fact]
        public void AMonsterWeaponIsUpgradedToItsLevel()
        {
            Vector2 at = Stage();
            float health = GameSystem.Instance.dynamicData.GetPlayerHealth();
            // The skeleton's sword of element 1: 10 damage, 20% more a level, magic resist 1.
            Play.SpawnMonster("MonsterSkeleton", 0, at + new Vector2(0, 1), "0", true, 2);
            Assert.True(Play.RunUntil(() => GameSystem.Instance.dynamicData.GetPlayerHealth() < health, 10));
            // At level 2 the sword does 10 × (1 + 0.2 × 2) = 14, and dividing by 1.1 gives about
            // 12.73. RunUntil stops at the first loss, so this single hit must match to two
            // decimal places.
            Assert.Equal(10f * 1.4f / 1.1f, health - GameSystem.Instance.dynamicData.GetPlayerHealth(), 2);
        }

        [Fact]
        public void AGunMonsterSpawnedInReachHasItsWeaponBeforeItsFirstAttack()
        {
            Vector2 at = Stage();
            var log = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            System.Console.SetOut(log);
            // At 1.5 units the goblin is within reach at once. The console is captured over the
            // next two frames, so an exception logged by an attack made before the weapon exists
            // shows up in the log.
            BaseMonsterController goblin = Play.SpawnMonster("MonsterGoblin", 10, at + new Vector2(1.5f, 0), "0");
            EngineHost.RunFrame();
            EngineHost.RunFrame();
            // Console output is put back before the asserts, so a failing check does not leave
            // later output captured.
            System.Console.SetOut(console);
            Assert.DoesNotContain("[Exception]", log.ToString());
            Assert.NotNull(goblin.GetComponentInChildren<WeaponAnimController>());
        }

        /// <summary>
        /// Gives the robot's current state name, or null when it has none; a comparison with
        /// "Chase" is then simply false.
        /// </summary>
        static string RobotState(BaseMonsterController monster) => monster.GetComponent<BaseMonsterRobot>().CurrentState?.ToString();

        [Theory]
        [InlineData(0, 3.5f, true)]
        // In sight with the west wall a little behind the player.
        [InlineData(2, 0, true)]
        // Behind the map's west wall.
        [InlineData(-3.5f, 0, false)]
        [InlineData(0, 5, false)]
        public void DetectionNeedsRangeAndALineOfSight(float x, float y, bool chases)
        {
            Vector2 at = Stage();
            BaseMonsterController monster = Play.SpawnMonster("MonsterSkeleton", 0, at + new Vector2(x, y), "0");
            // The monster has 2 to enter Chase. Of the two rows straight above the player, 3.5
            // must be seen and 5 must not, so the sight range lies between them.
            bool chased = Play.RunUntil(() => RobotState(monster) == "Chase", 2);
            Assert.Equal(chases, chased);
        }

        [Fact]
        public void MonsterDiesThroughItsDieStateAndDrops()
        {
            Vector2 at = Stage();
            int essence = GameSystem.Instance.dynamicData.GetPlayerMagicEssenceCount();
            // At level 2 a monster carries two essences; it dies where the player stands.
            BaseMonsterController monster = Play.SpawnMonster("MonsterGoblin", 6, at, "0", false, 2);
            Play.Wait(0.2f);
            // 10000 damage from the player source must kill the goblin.
            monster.TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            // !monster becomes true once Unity has destroyed the object, which happens after the
            // die state has run.
            Assert.True(Play.RunUntil(() => !monster, 3));
            // The wait gives the two dropped essences time to reach the player standing on them.
            Play.Wait(2);
            Assert.Equal(essence + 2, GameSystem.Instance.dynamicData.GetPlayerMagicEssenceCount());
        }

        [Fact]
        public void DummyShowsTheHitsAndNeverDies()
        {
            Vector2 at = Stage();
            // FindObjectOfType takes the first dummy found; the guide stage is expected to hold
            // one.
            DummyController dummy = Object.FindObjectOfType<DummyController>();
            var hits = Play.WatchDamage();
            // Up to it with the stick, then a swing of the guide's sword.
            Vector2 way = (Vector2)dummy.transform.position - at;
            // The walk lasts the distance less 1.2, divided by move speed, so the player stops
            // about 1.2 short of the dummy. For example, at distance 3.2 and speed 4 that is 0.5.
            Play.Walk(way, (way.magnitude - 1.2f) / GameSystem.Instance.dynamicData.GetPlayerMoveSpeed());
            Play.Wait(0.3f);
            Play.Attack((Vector2)dummy.transform.position - (Vector2)Play.Player().transform.position, 0.2f);
            // The direct 10000 hit on top of the swing is far above any normal health, yet the
            // dummy must survive it.
            dummy.TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            Play.Wait(1);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            // Both the swing and the direct hit must appear as damage carrying the dummy's
            // instance id.
            Assert.True(hits.FindAll(h => h.id == dummy.gameObject.GetInstanceID()).Count >= 2);
            // dummy is tested first because a destroyed Unity object counts as false.
            Assert.True(dummy && dummy.GetAlive());
        }

        [Fact]
        public void CerberusAlertsTheMonstersAroundItWhileChasing()
        {
            Vector2 at = Stage();
            // The cerberus stands 11 units east, inside its 12-unit sight. The skeleton, 2 above
            // it, is over 11 units from the player and so well beyond its own sight; only an alert
            // can put it into Chase.
            Play.SpawnMonster("MonsterCerberus", 23, at + new Vector2(11, 0), "0");
            BaseMonsterController skeleton = Play.SpawnMonster("MonsterSkeleton", 0, at + new Vector2(11, 2), "0");
            Assert.True(Play.RunUntil(() => RobotState(skeleton) == "Chase", 3));
        }

        [Fact]
        public void AbyssSlowsWhoIsNearIt()
        {
            Vector2 at = Stage();
            Play.Walk(Vector2.up, 0.5f);
            Play.Wait(0.3f);
            // free is how far a half-unit walk up carries the player with nothing near it.
            float free = Play.Player().transform.position.y - at.y;
            Vector2 from = Play.Player().transform.position;
            // The abyss is placed 2 units to the side of where the free walk ended.
            Play.SpawnMonster("MonsterAbyss", 41, from + new Vector2(2, 0), "0", false);
            Play.Wait(0.2f);
            Play.Walk(Vector2.down, 0.5f);
            Play.Wait(0.3f);
            // The same half-unit walk, now downward past the abyss, must cover less than 80% of
            // free.
            Assert.True(from.y - Play.Player().transform.position.y < free * 0.8f);
        }

        [Fact]
        public void LichLingersAsASoulUntilThePlayerBreaksIt()
        {
            Vector2 at = Stage();
            BaseMonsterController lich = Play.SpawnMonster("MonsterLich", 30, at + new Vector2(0.6f, 0), "0");
            Play.Wait(0.2f);
            lich.TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            Play.Wait(3);
            // After the 10000 hit and 3 of waiting, the lich object must still exist.
            Assert.True(lich);
            // The interact press comes before the second hit; after that hit the object must be
            // gone within 5.
            Play.Press("InteractButton", 0.1f);
            lich.TakeDamage(0, 0, 10000, GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER);
            Assert.True(Play.RunUntil(() => !lich, 5));
        }
    }
}

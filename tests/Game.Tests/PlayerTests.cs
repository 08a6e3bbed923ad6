/*
 * Drives the player on the guide stage through dodging, weapon attacks, spell casting, element
 * reactions, status effects, the magic shield and death. Results are read from the player's
 * position, the data service and broadcast messages. Targets are placed with Play.Target by offset
 * from the player. Hits are gathered by Play.WatchDamage from just before the action until
 * UnregisterReceivers, so only the tested action counts. Tests that listen to broadcasts
 * themselves register this instance as receiver and unregister it before asserting.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Short form for the dynamic data service that holds health, mana, essence and the shield.
        /// </summary>
        static DynamicDataService Data => GameSystem.Instance.dynamicData;

        /// <summary>The guide stage with the player's left hand armed; gives the player's place.</summary>
        static Vector2 Armed(int leftWeapon, int leftElement = 0)
        {
            Play.ToGuideStage();
            // Equipping comes after the stage load, so the weapon goes to the player that stage
            // made.
            Play.Equip(leftWeapon, leftElement);
            return Play.Player().transform.position;
        }

        [Fact]
        public void DodgeFlashesAheadOnlyAfterItsCooldown()
        {
            Play.ToGuideStage();
            // The dodge goes the way the player walks, as far as the move speed.
            Play.Do("down Joystick");
            Play.Do("drag Joystick 100 0");
            Play.Wait(0.3f);
            // The player is already walking right when x is read, so only the dodge adds a large
            // jump.
            float before = Play.Player().transform.position.x;
            Play.Press("DodgeButton", 0.1f);
            float afterFirst = Play.Player().transform.position.x;
            Play.Press("DodgeButton", 0.1f);
            float afterSecond = Play.Player().transform.position.x;
            Play.Do("up Joystick");
            // The first dodge must move the player more than 3 units within its 0.1 press. The
            // second press falls inside the cooldown, so it moves under 1, which is only the walk.
            Assert.True(afterFirst - before > 3f);
            Assert.True(afterSecond - afterFirst < 1f);
        }

        [Fact]
        public void CloseWeaponHitsInItsArcAndNotBehind()
        {
            Vector2 at = Armed(WeaponConfig.WEAPON_TYPE_CLAYMORE);
            // The targets are 1.5 above and 1.5 below the player. The attack faces up, so only the
            // front one lies in the arc.
            int front = Play.Target(at + new Vector2(0, 1.5f));
            int behind = Play.Target(at + new Vector2(0, -1.5f));
            var hits = Play.WatchDamage();
            Play.Attack(Vector2.up, 0.3f);
            Play.Wait(0.5f);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            Assert.Contains(hits, h => h.id == front);
            Assert.DoesNotContain(hits, h => h.id == behind);
        }

        [Fact]
        public void BulletStopsAtTheNearestOfTwoTargets()
        {
            Vector2 at = Armed(WeaponConfig.WEAPON_TYPE_SEMIGUN);
            // Both targets lie on the firing line, 2 and 4 units to the right.
            int near = Play.Target(at + new Vector2(2, 0));
            int far = Play.Target(at + new Vector2(4, 0));
            var hits = Play.WatchDamage();
            Play.Attack(Vector2.right, 0.1f);
            Play.Wait(1);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            // Assert.Single demands exactly one hit on the near target, so the bullet neither
            // misses nor hits it twice.
            Assert.Single(hits, h => h.id == near);
            Assert.DoesNotContain(hits, h => h.id == far);
        }

        [Fact]
        public void CastAreaDamagesWhatIsInsideAndSpendsMana()
        {
            // The left staff carries element 3, which the inside target's hit must carry too.
            Armed(WeaponConfig.WEAPON_TYPE_STAVES, 3);
            // Held, the stick moves the area; let go, the spell lands there.
            Play.Do("down TouchArea");
            Play.Do("drag TouchArea 100 0");
            Play.Wait(0.3f);
            // The area's place is read while the stick is still held, after it has been dragged
            // 100 to the right.
            Vector2 area = Play.Player().transform.Find("LeftWeapon/Area").position;
            int inside = Play.Target(area + new Vector2(0, 1));
            int outside = Play.Target(area + new Vector2(0, 5));
            var hits = Play.WatchDamage();
            float mana = Data.GetPlayerMana();
            Play.Do("up TouchArea");
            Play.Wait(0.5f);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            // The tuple (inside, 3) is a hit on the inside target with element 3.
            Assert.Contains((inside, 3), hits);
            Assert.DoesNotContain(hits, h => h.id == outside);
            // Mana is read just before the release, so the drop comes from the cast itself.
            Assert.True(Data.GetPlayerMana() < mana);
        }

        [Fact]
        public void TwoElementsReactOnTheBody()
        {
            Play.ToGuideStage();
            PlayerController player = Play.Player();
            var reactions = new System.Collections.Generic.List<string>();
            // Only broadcasts whose content is ShowReactionText are kept, each stored as the text
            // it shows.
            GameSystem.Instance.broadcastService.RegisterReceiver(this, new SeldaDex.Services.Broadcast.BroadcastFilter("StageInfoTextShow"),
                m => { if (m.BroadcastContent == "ShowReactionText") reactions.Add(m.GetStringExtra("StageInfoText")); });
            // Element 1 imposed on element 2 reacts (the table's "1+2").
            player.TakeDamage(2, 0, 1, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            // The 0.1 wait lets element 2 settle on the body before element 1 arrives.
            Play.Wait(0.1f);
            player.TakeDamage(1, 0, 1, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Play.Wait(0.5f);
            GameSystem.Instance.broadcastService.UnregisterReceivers(this);
            // Exactly one reaction must be shown, and it must be entry 5 of the long-name list.
            Assert.Equal(new[] { ElementConfig.reactionLongNameList[5] }, reactions);
        }

        [Fact]
        public void DamageOverTimeTicksDownHealth()
        {
            Play.ToGuideStage();
            float health = Data.GetPlayerHealth();
            // The status is put straight on the player; two units later health must be lower.
            Play.Player().ImposeStatus(PhysicsStateConfigs.P_STAT_DEFENDLESS);
            Play.Wait(2);
            Assert.True(Data.GetPlayerHealth() < health);
            // Its red blink (5 s) runs out under a freeze (3 s); with both over, the avatar is plain.
            Play.Wait(1);
            Play.Player().ImposeStatus(PhysicsStateConfigs.P_STAT_FREEZE);
            Play.Wait(3.5f);
            var avatar = Play.Player().transform.Find("Avatar").GetComponent<SpriteRenderer>();
            // RunUntil returning false means the avatar stayed white for the whole second.
            Assert.False(Play.RunUntil(() => avatar.color != Color.white, 1));
        }

        [Fact]
        public void MagicShieldAbsorbsMagicDamage()
        {
            Play.ToGuideStage();
            // The shield is upgraded first so it has charge to take the 20 element-3 damage.
            Data.UpgradeMagicShield();
            float health = Data.GetPlayerHealth();
            Play.Player().TakeDamage(3, 0, 20, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            // Unchanged health together with a shield below full shows the shield took the whole
            // hit.
            Assert.Equal(health, Data.GetPlayerHealth());
            Assert.True(Data.GetMagicShieldPercentage() < 1);
        }

        [Fact]
        public void DeathEndsThePlayerAndCallsTheGameOver()
        {
            Play.ToGuideStage();
            PlayerController player = Play.Player();
            var sounds = new System.Collections.Generic.List<string>();
            GameSystem.Instance.broadcastService.RegisterReceiver(this, new SeldaDex.Services.Broadcast.BroadcastFilter("AudioOperate"),
                m => sounds.Add(m.GetStringExtra("AudioGroupName")));
            // 1000 damage is far above the player's health.
            player.TakeDamage(0, 0, 1000, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Play.Wait(2);
            GameSystem.Instance.broadcastService.UnregisterReceivers(this);
            // Assert.False(player) holds once Unity has destroyed the player object.
            Assert.False(player);
            Assert.Contains("GameOver", sounds);
        }
    }
}

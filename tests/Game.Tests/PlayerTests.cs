using SeldaDex.InputManagement;
using SeldaDex.Services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        static PlayerController Spawn(int leftWeapon, int leftElement = 0)
        {
            Play.ToArena();
            return Play.SpawnPlayer(Vector2.zero, leftWeapon, leftElement);
        }

        [Fact]
        public void PlayerMovesByItsInput()
        {
            PlayerController player = Spawn(WeaponConfig.WEAPON_TYPE_SWORD);
            var right = new SimpleInput.AxisInput("Horizontal") { value = 1 };
            right.StartTracking();
            Play.Wait(1);
            right.StopTracking();
            Assert.InRange(player.transform.position.x, 2f, 5f);
        }

        [Fact]
        public void DodgeFlashesAheadOnlyAfterItsCooldown()
        {
            PlayerController player = Spawn(WeaponConfig.WEAPON_TYPE_SWORD);
            GameSystem.Instance.mapService.LoadMap(GameSystem.Instance.persistData.GetStageMapData("T1"));
            Play.AimAt(new Vector2(5, 0));
            var right = new SimpleInput.AxisInput("Horizontal") { value = 1 };
            right.StartTracking();
            // The dodge goes the way the player walks, as far as the move speed.
            Play.Wait(0.5f);
            float before = player.transform.position.x;
            Play.Hold("Dodge", 0.1f);
            float afterFirst = player.transform.position.x;
            Play.Hold("Dodge", 0.1f);
            float afterSecond = player.transform.position.x;
            right.StopTracking();
            Assert.True(afterFirst - before > 3f);
            Assert.True(afterSecond - afterFirst < 1f);
        }

        [Fact]
        public void CloseWeaponHitsInItsArcAndNotBehind()
        {
            Spawn(WeaponConfig.WEAPON_TYPE_CLAYMORE);
            TargetBody front = TargetBody.Place(new Vector2(1.5f, 0));
            TargetBody behind = TargetBody.Place(new Vector2(-1.5f, 0));
            Play.AimAt(new Vector2(3, 0));
            Play.Hold("LeftAttack", 0.3f);
            Play.Wait(0.5f);
            Assert.NotEmpty(front.damage);
            Assert.Empty(behind.damage);
        }

        [Fact]
        public void BulletStopsAtTheNearestOfTwoTargets()
        {
            Spawn(WeaponConfig.WEAPON_TYPE_SEMIGUN);
            TargetBody near = TargetBody.Place(new Vector2(3, 0));
            TargetBody far = TargetBody.Place(new Vector2(5, 0));
            Play.AimAt(new Vector2(8, 0));
            Play.Hold("LeftAttack", 0.1f);
            Play.Wait(1);
            Assert.Single(near.damage);
            Assert.Empty(far.damage);
        }

        [Fact]
        public void CastAreaDamagesWhatIsInsideAndSpendsMana()
        {
            Spawn(WeaponConfig.WEAPON_TYPE_STAVES, 3);
            Play.AimAt(new Vector2(4, 0));
            var attack = new SimpleInput.ButtonInput("LeftAttack") { value = true };
            attack.StartTracking();
            Play.Wait(0.3f);
            Vector2 area = GameObject.Find("PlayerActor(Clone)").transform.Find("LeftWeapon/Area").position;
            TargetBody inside = TargetBody.Place(area + new Vector2(1, 0));
            TargetBody outside = TargetBody.Place(area + new Vector2(6, 0));
            float mana = GameSystem.Instance.dynamicData.GetPlayerMana();
            attack.value = false;
            Play.Wait(0.5f);
            attack.StopTracking();
            Assert.NotEmpty(inside.damage);
            Assert.Equal(3, inside.damage[0].element);
            Assert.Empty(outside.damage);
            Assert.True(GameSystem.Instance.dynamicData.GetPlayerMana() < mana);
        }

        [Fact]
        public void TwoElementsReactOnTheBody()
        {
            PlayerController player = Spawn(WeaponConfig.WEAPON_TYPE_SWORD);
            var reactions = new System.Collections.Generic.List<string>();
            GameSystem.Instance.broadcastService.RegisterReceiver(this, new SeldaDex.Services.Broadcast.BroadcastFilter("StageInfoTextShow"),
                m => { if (m.BroadcastContent == "ShowReactionText") reactions.Add(m.GetStringExtra("StageInfoText")); });
            // Element 1 imposed on element 2 reacts (the table's "1+2").
            player.TakeDamage(2, 0, 1, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Play.Wait(0.1f);
            player.TakeDamage(1, 0, 1, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Play.Wait(0.5f);
            GameSystem.Instance.broadcastService.UnregisterReceivers(this);
            Assert.Equal(new[] { ElementConfig.reactionLongNameList[5] }, reactions);
        }

        [Fact]
        public void DamageOverTimeTicksDownHealth()
        {
            PlayerController player = Spawn(WeaponConfig.WEAPON_TYPE_SWORD);
            float health = GameSystem.Instance.dynamicData.GetPlayerHealth();
            player.ImposeStatus(PhysicsStateConfigs.P_STAT_DEFENDLESS);
            Play.Wait(2);
            Assert.True(GameSystem.Instance.dynamicData.GetPlayerHealth() < health);
        }

        [Fact]
        public void MagicShieldAbsorbsMagicDamage()
        {
            PlayerController player = Spawn(WeaponConfig.WEAPON_TYPE_SWORD);
            DynamicDataService data = GameSystem.Instance.dynamicData;
            data.UpgradeMagicShield();
            float health = data.GetPlayerHealth();
            player.TakeDamage(3, 0, 20, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Assert.Equal(health, data.GetPlayerHealth());
            Assert.True(data.GetMagicShieldPercentage() < 1);
        }

        [Fact]
        public void DeathEndsThePlayerAndCallsTheGameOver()
        {
            PlayerController player = Spawn(WeaponConfig.WEAPON_TYPE_SWORD);
            var sounds = new System.Collections.Generic.List<string>();
            GameSystem.Instance.broadcastService.RegisterReceiver(this, new SeldaDex.Services.Broadcast.BroadcastFilter("AudioOperate"),
                m => sounds.Add(m.GetStringExtra("AudioGroupName")));
            player.TakeDamage(0, 0, 1000, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Play.Wait(2);
            GameSystem.Instance.broadcastService.UnregisterReceivers(this);
            Assert.False(player);
            Assert.Contains("GameOver", sounds);
        }
    }
}

using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StageObjectTests
    {
        static DynamicDataService Data => GameSystem.Instance.dynamicData;

        [Fact]
        public void ShotsFromTheSpawnPointReachTheSkeletons()
        {
            Play.ToTinyStage(WeaponConfig.WEAPON_TYPE_SEMIGUN);
            var skeletons = new System.Collections.Generic.List<int>();
            foreach (var skeleton in Object.FindObjectsOfType<MSkeletonController>()) skeletons.Add(skeleton.gameObject.GetInstanceID());
            var hits = new System.Collections.Generic.List<string>();
            GameSystem.Instance.broadcastService.RegisterReceiver(this, new SeldaDex.Services.Broadcast.BroadcastFilter("StageInfoTextShow"),
                m => { if (m.BroadcastContent == "ShowDamageText" && skeletons.Contains(m.GetIntegerExtra("EnemyObjectID"))) hits.Add(m.GetStringExtra("StageInfoText")); });
            // The player stands on its spawner; autolock aims at the nearest skeleton, put in range.
            Object.FindObjectOfType<MSkeletonController>().transform.position = Play.Player().transform.position + new Vector3(3, 0);
            Play.Do("down AttackButton");
            Play.Wait(1);
            Play.Do("up AttackButton");
            Play.Wait(0.5f);
            GameSystem.Instance.broadcastService.UnregisterReceivers(this);
            Assert.NotEmpty(hits);
        }

        [Fact]
        public void ExplosiveDeviceBlastsWhatIsInRangeOnly()
        {
            Play.ToArena();
            Play.SpawnPlayer(new Vector2(0.5f, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            Play.PlaceObject("ExplosiveDevice", 10, Vector2.zero, ("DeployRadius", "0"), ("ExplodeCount", "1"));
            TargetBody near = TargetBody.Place(new Vector2(0, 1.5f));
            TargetBody far = TargetBody.Place(new Vector2(0, 6));
            Play.Hold("Interact", 0.1f);
            Play.Wait(2);
            Assert.NotEmpty(near.damage);
            Assert.Empty(far.damage);
        }

        [Fact]
        public void SpikeHurtsThenWaitsItsCooldown()
        {
            Play.ToArena();
            Play.SpawnPlayer(new Vector2(0.2f, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            float health = Data.GetPlayerHealth();
            Play.PlaceObject("ContactTrap", 2, Vector2.zero, ("CooldownTime", "3"));
            Play.Wait(0.5f);
            float afterFirst = Data.GetPlayerHealth();
            Assert.True(afterFirst < health);
            // The push moves the player off; put it back on the spike during the cooldown.
            GameObject.Find("PlayerActor(Clone)").transform.position = new Vector3(0.2f, 0);
            Play.Wait(1);
            Assert.Equal(afterFirst, Data.GetPlayerHealth());
        }

        [Fact]
        public void PitKillsWhoFallsIn()
        {
            Play.ToArena();
            PlayerController player = Play.SpawnPlayer(new Vector2(0.2f, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            Play.PlaceObject("FalldownTrap", 6, Vector2.zero);
            Play.Wait(0.5f);
            Assert.False(player && player.GetAlive());
        }

        [Fact]
        public void BombHitExplodesWithItsElement()
        {
            Play.ToArena();
            Play.SpawnPlayer(Vector2.zero, WeaponConfig.WEAPON_TYPE_SWORD);
            Play.PlaceObject("ElementBomb", 8, new Vector2(1.5f, 0));
            TargetBody near = TargetBody.Place(new Vector2(2.5f, 1));
            Play.AimAt(new Vector2(3, 0));
            Play.Hold("LeftAttack", 0.2f);
            Play.Wait(4);
            // The bomb's element is rolled when it is made: one of the five.
            Assert.NotEmpty(near.damage);
            Assert.InRange(near.damage[0].element, 1, 5);
        }

        [Fact]
        public void DroppedEssenceIsPickedUpByThePlayer()
        {
            Play.ToArena();
            Play.SpawnPlayer(Vector2.zero, WeaponConfig.WEAPON_TYPE_SWORD);
            int essence = Data.GetPlayerMagicEssenceCount();
            GameSystem.DropResource(1, 1, new Vector2(1, 0));
            Play.Wait(2);
            Assert.Equal(essence + 1, Data.GetPlayerMagicEssenceCount());
        }

        [Fact]
        public void CampFireRecoversThePlayerOnce()
        {
            Play.ToArena();
            PlayerController player = Play.SpawnPlayer(new Vector2(0.5f, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            Play.PlaceObject("CampFire", 20, Vector2.zero);
            player.TakeDamage(0, 0, 60, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            float hurt = Data.GetPlayerHealth();
            Play.Hold("Interact", 0.1f);
            float healed = Data.GetPlayerHealth();
            Assert.True(healed > hurt);
            player.TakeDamage(0, 0, 30, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Play.Wait(4);
            Play.Hold("Interact", 0.1f);
            Assert.True(Data.GetPlayerHealth() < healed);
        }
    
        [Fact]
        public void MagicDeviceCastsOnTheMonstersAroundIt()
        {
            Play.ToArena();
            Play.SpawnPlayer(new Vector2(0.5f, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            Play.PlaceObject("MagicDevice", 9, Vector2.zero, ("DeployRadius", "0"));
            TargetBody monster = TargetBody.Place(new Vector2(0, 1));
            Play.Hold("Interact", 0.1f);
            Play.Wait(3);
            Assert.NotEmpty(monster.damage);
        }

        [Fact]
        public void ExplosiveTrapBlastsWhenStepped()
        {
            Play.ToArena();
            PlayerController player = Play.SpawnPlayer(new Vector2(8, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            Play.PlaceObject("ExplosiveTrap", 3, Vector2.zero);
            TargetBody monster = TargetBody.Place(new Vector2(0, 1.2f));
            player.transform.position = new Vector3(0.3f, 0);
            Play.Wait(3);
            Assert.NotEmpty(monster.damage);
        }

        [Fact]
        public void DurativeTrapKeepsHurtingWhoStaysInIt()
        {
            Play.ToArena();
            Play.SpawnPlayer(new Vector2(0.3f, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            float health = Data.GetPlayerHealth();
            Play.PlaceObject("DurativeTrap", 4, Vector2.zero);
            Play.Wait(4);
            Assert.True(Data.GetPlayerHealth() < health);
        }

        [Fact]
        public void SprayerHitsWithAnElement()
        {
            Play.ToArena();
            PlayerController player = Play.SpawnPlayer(new Vector2(8, 0), WeaponConfig.WEAPON_TYPE_SWORD);
            Play.PlaceObject("ElementSprayer", 7, Vector2.zero);
            TargetBody monster = TargetBody.Place(new Vector2(0, 1));
            player.transform.position = new Vector3(0.3f, 0);
            Play.Wait(3);
            Assert.Contains(monster.damage, d => d.element >= 1 && d.element <= 5);
        }
    }
}

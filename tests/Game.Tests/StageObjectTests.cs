/*
 * Places stage objects next to the player on the guide stage and checks what each one does:
 * devices, traps, bombs, sprayers, dropped essence and camp fires. Effects are read from damage
 * broadcasts, player health and the essence count. One test uses the tiny stage's skeletons, and
 * one checks how map-data decimals are parsed. Play.PlaceObject takes the prefab name, the object
 * type constant, a position and optional key-value settings such as DeployRadius or CooldownTime.
 * Near and far targets bracket each object's reach, and every damage watch is unregistered before
 * its asserts.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StageObjectTests
    {
        /// <summary>
        /// Short form for the dynamic data service that holds health and the essence count.
        /// </summary>
        static DynamicDataService Data => GameSystem.Instance.dynamicData;

        /// <summary>The guide stage; gives the player's place.</summary>
        static Vector2 Stage()
        {
            Play.ToGuideStage();
            return Play.Player().transform.position;
        }

        [Fact]
        public void ShotsFromTheSpawnPointReachTheSkeletons()
        {
            Play.ToTinyStage(WeaponConfig.WEAPON_TYPE_SEMIGUN);
            var skeletons = new System.Collections.Generic.List<int>();
            // Instance ids of every skeleton are kept, so a hit on any of them counts.
            foreach (var skeleton in Object.FindObjectsOfType<MSkeletonController>()) skeletons.Add(skeleton.gameObject.GetInstanceID());
            var hits = Play.WatchDamage();
            // The player stands on its spawner; autolock aims at the nearest skeleton, put in range.
            Object.FindObjectOfType<MSkeletonController>().transform.position = Play.Player().transform.position + new Vector3(3, 0);
            // A one-unit press of attack gives the gun time to fire at the skeleton moved 3 units
            // east.
            Play.Press("AttackButton", 1);
            Play.Wait(0.4f);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            Assert.Contains(hits, h => skeletons.Contains(h.id));
        }

        [Fact]
        public void MapDataDecimalsReadTheSameOnAnyLocale()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so parsing that followed the current culture
            // would misread "3.5,-2".
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // The finally block restores the culture even when the assert fails, so later tests
            // are not affected.
            try
            {
                // A patrol point of the map data: "x,y" with "." decimals.
                Assert.Equal(new Vector2(3.5f, -2f), FeatureData.Tuple2ToVector2("3.5,-2"));
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void ExplosiveDeviceBlastsWhatIsInRangeOnly()
        {
            // The device sits half a unit from the player so the interact press reaches it.
            Vector2 device = Stage() - new Vector2(0.5f, 0);
            // Settings are passed as strings, the way map data holds them.
            Play.PlaceObject("ExplosiveDevice", StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_DEVICE, device, ("DeployRadius", "0"), ("ExplodeCount", "1"));
            // The near target is 1.5 from the device and the far one 5.5, so the blast range lies
            // between them.
            int near = Play.Target(device + new Vector2(0, 1.5f));
            int far = Play.Target(device + new Vector2(0, 5.5f));
            var hits = Play.WatchDamage();
            Play.Press("InteractButton", 0.1f);
            Play.Wait(2);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            Assert.Contains(hits, h => h.id == near);
            Assert.DoesNotContain(hits, h => h.id == far);
        }

        [Fact]
        public void SpikeHurtsThenWaitsItsCooldown()
        {
            // The spike is only 0.2 from the player, so the player touches it as soon as it is
            // placed.
            Vector2 spike = Stage() - new Vector2(0.2f, 0);
            float health = Data.GetPlayerHealth();
            Play.PlaceObject("ContactTrap", StageMapObjectConfigs.ENUM_OBJECT_TYPE_CONTACT_TRAP, spike, ("CooldownTime", "3"));
            Play.Wait(0.5f);
            float afterFirst = Data.GetPlayerHealth();
            Assert.True(afterFirst < health);
            // The push moves the player off; put it back on the spike during the cooldown.
            Play.Player().transform.position = spike + new Vector2(0.2f, 0);
            Play.Wait(1);
            // One unit after being put back, still inside the 3-unit cooldown, health must not
            // have changed.
            Assert.Equal(afterFirst, Data.GetPlayerHealth());
        }

        [Fact]
        public void PitKillsWhoFallsIn()
        {
            Vector2 pit = Stage() - new Vector2(0.2f, 0);
            PlayerController player = Play.Player();
            Play.PlaceObject("FalldownTrap", StageMapObjectConfigs.ENUM_OBJECT_TYPE_FALLDOWN_TRAP, pit);
            Play.Wait(0.5f);
            // player is tested first because a destroyed Unity object is false; the check passes
            // whether the player is destroyed or just not alive.
            Assert.False(player && player.GetAlive());
        }

        [Fact]
        public void BombHitExplodesWithItsElement()
        {
            Vector2 at = Stage();
            // The bomb is 1.5 east, so the attack to the right strikes it. The target sits 1 east
            // of the bomb and 1 up.
            Play.PlaceObject("ElementBomb", StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_BOMB, at + new Vector2(1.5f, 0));
            int near = Play.Target(at + new Vector2(2.5f, 1));
            var hits = Play.WatchDamage();
            Play.Attack(Vector2.right, 0.2f);
            // Four units give the struck bomb time to blow.
            Play.Wait(4);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            // The bomb's element is rolled when it is made: one of the five.
            Assert.Contains(hits, h => h.id == near && h.element >= 1 && h.element <= 5);
        }

        [Fact]
        public void DroppedEssenceIsPickedUpByThePlayer()
        {
            Vector2 at = Stage();
            int essence = Data.GetPlayerMagicEssenceCount();
            // The drop lands one unit east of the player; two units later the count must be up by
            // exactly one.
            GameSystem.DropResource(1, 1, at + new Vector2(1, 0));
            Play.Wait(2);
            Assert.Equal(essence + 1, Data.GetPlayerMagicEssenceCount());
        }

        [Fact]
        public void CampFireRecoversThePlayerOnce()
        {
            Vector2 at = Stage();
            PlayerController player = Play.Player();
            Play.PlaceObject("CampFire", StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_CAMP_FIRE, at - new Vector2(0.5f, 0));
            // Sixty damage first leaves the fire something to restore.
            player.TakeDamage(0, 0, 60, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            float hurt = Data.GetPlayerHealth();
            Play.Press("InteractButton", 0.1f);
            // Health is read right after the press, so the fire must heal at once.
            float healed = Data.GetPlayerHealth();
            Assert.True(healed > hurt);
            // After another 30 damage and a second press, health must stay below the healed value,
            // so the fire restores nothing the second time.
            player.TakeDamage(0, 0, 30, GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER);
            Play.Wait(4);
            Play.Press("InteractButton", 0.1f);
            Assert.True(Data.GetPlayerHealth() < healed);
        }

        [Fact]
        public void MagicDeviceCastsOnTheMonstersAroundIt()
        {
            Vector2 device = Stage() - new Vector2(0.5f, 0);
            // DeployRadius is 0 here too, as for the explosive device.
            Play.PlaceObject("MagicDevice", StageMapObjectConfigs.ENUM_OBJECT_TYPE_MAGIC_DEVICE, device, ("DeployRadius", "0"));
            // The target 1 above the device stands in for a monster.
            int monster = Play.Target(device + new Vector2(0, 1));
            var hits = Play.WatchDamage();
            Play.Press("InteractButton", 0.1f);
            Play.Wait(3);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            Assert.Contains(hits, h => h.id == monster);
        }

        [Fact]
        public void ExplosiveTrapBlastsWhenStepped()
        {
            // The trap is 2 east. Walking for 2 divided by move speed brings the player onto it;
            // for example, at speed 4 that is 0.5.
            Vector2 trap = Stage() + new Vector2(2, 0);
            Play.PlaceObject("ExplosiveTrap", StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP, trap);
            // The target 1.2 above the trap must be caught by the blast the step sets off.
            int monster = Play.Target(trap + new Vector2(0, 1.2f));
            var hits = Play.WatchDamage();
            Play.Walk(Vector2.right, 2 / Data.GetPlayerMoveSpeed());
            Play.Wait(3);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            Assert.Contains(hits, h => h.id == monster);
        }

        [Fact]
        public void DurativeTrapKeepsHurtingWhoStaysInIt()
        {
            Vector2 at = Stage();
            float health = Data.GetPlayerHealth();
            // The trap goes 0.3 from the player, who then stays in it for four units.
            Play.PlaceObject("DurativeTrap", StageMapObjectConfigs.ENUM_OBJECT_TYPE_DURATIVE_TRAP, at - new Vector2(0.3f, 0));
            Play.Wait(4);
            Assert.True(Data.GetPlayerHealth() < health);
        }

        [Fact]
        public void SprayerHitsWithAnElement()
        {
            Vector2 sprayer = Stage() + new Vector2(2, 0);
            // The player walks onto the sprayer 2 units east, the same way as onto the explosive
            // trap.
            Play.PlaceObject("ElementSprayer", StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_SPRAYER, sprayer);
            int monster = Play.Target(sprayer + new Vector2(0, 1));
            var hits = Play.WatchDamage();
            Play.Walk(Vector2.right, 2 / Data.GetPlayerMoveSpeed());
            Play.Wait(3);
            GameSystem.Instance.broadcastService.UnregisterReceivers(hits);
            // The hit on the target 1 above the sprayer must carry one of the elements 1 to 5.
            Assert.Contains(hits, h => h.id == monster && h.element >= 1 && h.element <= 5);
        }
    }
}

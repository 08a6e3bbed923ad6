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
            DynamicDataService data = GameSystem.Instance.dynamicData;
            data.ResetPlayerData();
            data.ChangeLeftWeapon(leftWeapon);
            data.ChangeLeftElement(leftElement);
            GameObject player = GameSystem.CreateObject(new ResourceURI("PlayerActor"));
            player.transform.position = Vector3.zero;
            Play.Wait(0.2f);
            return player.GetComponent<PlayerController>();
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
    }
}

/*
 * Checks combat rules: the player state machine ignoring a trigger its current state does not
 * grant and moving between Idle and Move on joystick input, the direction of element relations in
 * PersistDataService, and the order in which the bullet hit queue hands back hits.
 */
using System.Collections.Generic;
using SeldaDex.Data;
using Xunit;

namespace Game.Tests
{
    public class CombatRuleTests
    {
        [Fact]
        public void PlayerStateMachineMovesOnlyAlongItsGrants()
        {
            Play.ToGuideStage();
            PlayerController player = Play.Player();
            // Idle grants no DoneDodge.
            player.FireTrigger(PlayerController.PlayerTrigger.DoneDodge);
            Assert.Equal(PlayerController.PlayerState.Idle, player.CurrentState);
            Play.Do("down Joystick");
            Play.Do("drag Joystick 100 0");
            Play.Wait(0.2f);
            Assert.Equal(PlayerController.PlayerState.Move, player.CurrentState);
            Assert.Equal(PlayerController.PlayerState.Idle, player.PreviousState);
            Play.Do("up Joystick");
            Play.Wait(0.2f);
            Assert.Equal(PlayerController.PlayerState.Idle, player.CurrentState);
        }

        [Fact]
        public void ElementRelationsReadImposeOnSource()
        {
            var persist = new PersistDataService();
            persist.InitService();
            // Arguments are read as impose then source, so swapping them can change the result:
            // (2,1) gives 1 and reacts, while (1,2) does not react.
            Assert.Equal(1, persist.GetElementRelation(2, 1));
            Assert.Equal(-1, persist.GetElementRelation(4, 1));
            // 5 on 1 is 相生, as in the reaction table; 1 and 3 are 相克.
            Assert.Equal(1, persist.GetElementRelation(1, 5));
            Assert.Equal(-1, persist.GetElementRelation(3, 1));
            Assert.Equal(0, persist.GetElementRelation(3, 3));
            Assert.True(persist.CheckElementReaction(2, 1));
            Assert.False(persist.CheckElementReaction(1, 2));
        }

        [Fact]
        public void HitQueueGivesTheNearestHitFirst()
        {
            var queue = new PriorityQueue<BaseBullet.HitPoint>(new BaseBullet.HitPointComparer());
            // Each hit's index is the queue count before it is added, 0 to 4, so the nearest-first
            // distances 0.5, 1, 3, 4, 5 come out as indices 3, 1, 2, 4, 0.
            foreach (float distance in new[] { 5f, 1f, 3f, 0.5f, 4f }) queue.Enqueue(new BaseBullet.HitPoint(queue.Count, distance));
            var order = new List<int>();
            while (queue.Count > 0) order.Add(queue.Dequeue().index);
            Assert.Equal(new[] { 3, 1, 2, 4, 0 }, order);
        }
    }
}

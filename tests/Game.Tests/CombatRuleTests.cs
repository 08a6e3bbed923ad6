using System.Collections.Generic;
using SeldaDex.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CombatRuleTests
    {
        enum Mode { Idle, Run, Fall }
        enum Signal { Go, Stop, Trip }
        enum Extra { Idle }

        class Machine : HierarchyStateMachine
        {
            public readonly List<string> log = new List<string>();
        }

        [Fact]
        public void StateMachineMovesOnlyAlongGrants()
        {
            var machine = new GameObject("Machine").AddComponent<Machine>();
            machine.SetupState(Mode.Idle).Grant(Mode.Run, Signal.Go).OnExit(() => machine.log.Add("exit Idle"));
            machine.SetupState(Mode.Run).Grant(Mode.Idle, Signal.Stop).OnEntry(() => machine.log.Add("enter Run"));
            // Asking again for a state adds to it.
            machine.SetupState(Mode.Idle).Grant(Mode.Fall, Signal.Trip);
            machine.SetupEntryState(Mode.Idle);

            machine.FireTrigger(Signal.Go);
            Assert.Null(machine.CurrentState);

            machine.StartMachine();
            machine.FireTrigger(Signal.Stop);
            Assert.Equal(Mode.Idle, machine.CurrentState);
            machine.FireTrigger(Signal.Go);
            Assert.Equal(Mode.Run, machine.CurrentState);
            Assert.Equal(Mode.Idle, machine.PreviousState);
            Assert.Equal(new[] { "exit Idle", "enter Run" }, machine.log);

            // States of another enum with the same number are another state.
            machine.ChangeState(Extra.Idle);
            Assert.False(machine.CurrentState.Equals(Mode.Idle));
            machine.FireTrigger(Signal.Trip);
            Assert.Equal(Extra.Idle, machine.CurrentState);
        }

        [Fact]
        public void ElementRelationsReadImposeOnSource()
        {
            var persist = new PersistDataService();
            persist.InitService();
            Assert.Equal(1, persist.GetElementRelation(2, 1));
            Assert.Equal(-1, persist.GetElementRelation(4, 1));
            // "5+1" is written twice; the later value stands.
            Assert.Equal(-1, persist.GetElementRelation(1, 5));
            Assert.Equal(0, persist.GetElementRelation(3, 3));
            Assert.True(persist.CheckElementReaction(2, 1));
            Assert.False(persist.CheckElementReaction(1, 2));
        }

        [Fact]
        public void HitQueueGivesTheNearestHitFirst()
        {
            var queue = new PriorityQueue<BaseBullet.HitPoint>(new BaseBullet.HitPointComparer());
            foreach (float distance in new[] { 5f, 1f, 3f, 0.5f, 4f }) queue.Enqueue(new BaseBullet.HitPoint(queue.Count, distance));
            var order = new List<int>();
            while (queue.Count > 0) order.Add(queue.Dequeue().index);
            Assert.Equal(new[] { 3, 1, 2, 4, 0 }, order);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SeldaDex.CoroutineManagement {
    /// <summary>
    /// A chain of steps run in order by a coroutine on its host, from the next frame on; a finished
    /// chain goes back to its pool.
    /// </summary>
    public class ChainBase {
        public class ChainPool {
            private Stack<ChainBase> idle = new Stack<ChainBase>();

            public ChainBase Spawn(MonoBehaviour host) {
                ChainBase chain = idle.Count > 0 ? idle.Pop() : new ChainBase();
                host.StartCoroutine(chain.Execute(this));
                return chain;
            }

            internal void Despawn(ChainBase chain) {
                chain.steps.Clear();
                idle.Push(chain);
            }
        }

        public static readonly ChainPool BasePool = new ChainPool();

        private Queue<Action> steps = new Queue<Action>();

        public ChainBase Call(Action action) {
            steps.Enqueue(action);
            return this;
        }

        private IEnumerator Execute(ChainPool pool) {
            yield return null;
            while (steps.Count > 0) {
                steps.Dequeue()();
            }
            pool.Despawn(this);
        }
    }
}

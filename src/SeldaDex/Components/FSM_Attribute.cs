/*
 * Attributes that tag a method as the update, enter or exit handler of a named state, plus
 * StateMethod, which pairs a state hash with a parameterless callback.
 */
using System;

namespace SeldaDex.Components {
    /// <summary>
    /// AllowMultiple lets one method carry several of these tags, one for each state it serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class StateUpdateMethod : Attribute {
        public string state;
        public StateUpdateMethod(string state) {
            this.state = state;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class StateEnterMethod : Attribute {
        public string state;

        public StateEnterMethod(string state) {
            this.state = state;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class StateExitMethod : Attribute {
        public string state;

        public StateExitMethod(string state) {
            this.state = state;
        }
    }


    public class StateMethod {
        public int stateHash;
        public Action method;
    }
}

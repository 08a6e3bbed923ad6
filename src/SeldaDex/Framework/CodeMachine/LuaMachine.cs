using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MoonSharp.Interpreter;
using UnityEngine;
using SeldaDex.Basics;
using SeldaDex.Utils;

namespace SeldaDex.Framework.CodeMachine {
    /// <summary>
    /// Runs Lua on MoonSharp. C# types are exposed to Lua as globals (LoadType), preload code runs
    /// before the named start script (Initialize), then ExecuteLuaCode runs scripts on that state.
    /// </summary>
    public class LuaMachine : BaseObject {
        public static LuaMachine Machine { get; private set; }

        private Dictionary<string, Type> exposedTypes = new Dictionary<string, Type>();
        private StringBuilder preloadCode = new StringBuilder();
        private Script script;

        protected override void OnAwake() {
            base.OnAwake();
            Machine = this;
        }

        /// <summary>Exposes the static side of a C# type of the game, found by its name, as a Lua global.</summary>
        public void LoadType(string typeName, string luaName) {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(typeName))
                .FirstOrDefault(t => t != null);
            if (type == null) {
                LogUtils.LogError("Lua type not found: " + typeName);
                return;
            }
            UserData.RegisterType(type);
            exposedTypes[luaName] = type;
        }

        public void AppendCustomPreloadCode(string code) {
            preloadCode.AppendLine(code);
        }

        /// <summary>Builds the Lua state and runs the start script Resources/Lua/NAME.lua.</summary>
        public void Initialize(string name) {
            script = new Script(CoreModules.Preset_SoftSandbox);
            script.Options.DebugPrint = text => Debug.Log("[Lua] " + text);
            foreach (KeyValuePair<string, Type> exposed in exposedTypes) {
                script.Globals[exposed.Key] = UserData.CreateStatic(exposed.Value);
            }
            script.DoString(preloadCode.ToString());
            TextAsset main = ResourceUtils.LoadResource<TextAsset>("Lua/" + name);
            if (main != null) {
                script.DoString(main.text, null, name);
            }
        }

        /// <summary>
        /// Runs a script; the context's entries become globals first. Empty code does nothing. An
        /// error in the script is logged and gives null.
        /// </summary>
        public object ExecuteLuaCode(string code, Dictionary<string, object> context) {
            if (string.IsNullOrEmpty(code)) {
                return null;
            }
            if (context != null) {
                foreach (KeyValuePair<string, object> entry in context) {
                    script.Globals[entry.Key] = entry.Value;
                }
            }
            try {
                return script.DoString(code).ToObject();
            }
            catch (InterpreterException e) {
                LogUtils.LogError("Lua error: " + e.DecoratedMessage);
                return null;
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Basics;

namespace SeldaDex {
    /// <summary>Finds live objects by their identifier within a domain.</summary>
    public static class ObjectManagement {
        private static Dictionary<string, BaseObject> objects = new Dictionary<string, BaseObject>();

        private static string Key(string identifier, string domain) {
            return string.Format("{0}@{1}", identifier, domain);
        }

        public static void RegisterObject(BaseObject obj) {
            objects[Key(obj.identifier.ObjectID, obj.identifier.ObjectDomain)] = obj;
        }

        public static void UnregisterObject(BaseObject obj) {
            string key = Key(obj.identifier.ObjectID, obj.identifier.ObjectDomain);
            if (objects.TryGetValue(key, out BaseObject current) && current == obj) {
                objects.Remove(key);
            }
        }

        /// <summary>Null when no live object has that identifier in that domain.</summary>
        public static GameObject FindGameObject(string identifier, string domain) {
            if (objects.TryGetValue(Key(identifier, domain), out BaseObject obj) && obj != null) {
                return obj.gameObject;
            }
            return null;
        }

        public static T FindComponent<T>(string identifier, string domain) {
            GameObject go = FindGameObject(identifier, domain);
            return go != null ? go.GetComponent<T>() : default(T);
        }
    }
}

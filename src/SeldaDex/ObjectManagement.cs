/*
 * Keeps one ObjectIdentifier per identifier and domain, under the key identifier@domain.
 * Registering a second object with the same pair replaces the first. Unregistering removes the
 * entry only while it still holds that same object, so a replaced object's removal can't drop its
 * successor.
 */
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Basics;

namespace SeldaDex {
    /// <summary>Finds live objects by their identifier within a domain.</summary>
    public static class ObjectManagement {
        private static Dictionary<string, ObjectIdentifier> objects = new Dictionary<string, ObjectIdentifier>();

        private static string Key(string identifier, string domain) {
            return string.Format("{0}@{1}", identifier, domain);
        }

        public static void RegisterObject(ObjectIdentifier identifier) {
            objects[Key(identifier.ObjectID, identifier.ObjectDomain)] = identifier;
        }

        public static void UnregisterObject(ObjectIdentifier identifier) {
            string key = Key(identifier.ObjectID, identifier.ObjectDomain);
            ObjectIdentifier current;
            if (objects.TryGetValue(key, out current) && current == identifier) {
                objects.Remove(key);
            }
        }

        /// <summary>Null when no live object has that identifier in that domain.</summary>
        public static GameObject FindGameObject(string identifier, string domain) {
            ObjectIdentifier found;
            // The null check also catches a destroyed object left registered, since a destroyed
            // Unity object compares equal to null.
            if (objects.TryGetValue(Key(identifier, domain), out found) && found != null) {
                return found.gameObject;
            }
            return null;
        }

        public static T FindComponent<T>(string identifier, string domain) {
            GameObject go = FindGameObject(identifier, domain);
            return go != null ? go.GetComponent<T>() : default(T);
        }
    }
}

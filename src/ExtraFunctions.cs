using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Small helpers, each callable as an extension or as a plain static call.</summary>
public static class ExtraFunctions {
    /// <summary>"#RRGGBB", or "#AARRGGBB" with the alpha first.</summary>
    public static Color CompileColor(string hex) {
        string digits = hex.TrimStart('#');
        Func<int, float> part = i => int.Parse(digits.Substring(i, 2), NumberStyles.HexNumber) / 255f;
        if (digits.Length == 8) {
            return new Color(part(2), part(4), part(6), part(0));
        }
        return new Color(part(0), part(2), part(4), 1f);
    }

    /// <summary>The value under key, or the type's default when there is none.</summary>
    public static TValue TryGetElement<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key) {
        TValue value;
        if (key != null && dict.TryGetValue(key, out value)) {
            return value;
        }
        return default(TValue);
    }

    /// <summary>The index of item in the array, or -1.</summary>
    public static int IndexOf<T>(this T[] array, T item) {
        return Array.IndexOf(array, item);
    }

    /// <summary>The first element, or the default of an empty collection.</summary>
    public static T PickFirst<T>(this IEnumerable<T> collection) {
        return collection.FirstOrDefault();
    }

    /// <summary>The last element, or the default of an empty list.</summary>
    public static T GetLast<T>(this List<T> list) {
        return list.Count > 0 ? list[list.Count - 1] : default(T);
    }

    /// <summary>Puts the elements in a random order.</summary>
    public static void Shuffle<T>(this IList<T> list) {
        for (int i = list.Count - 1; i > 0; i--) {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>Makes callback the button's only click listener.</summary>
    public static void SetupButtonListener(this Button button, Action callback) {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => callback());
    }

    /// <summary>The component on the child at a '/'-separated path below root.</summary>
    public static T FindComponent<T>(this GameObject root, string childPath) {
        Transform child = root.transform.Find(childPath);
        return child != null ? child.GetComponent<T>() : default(T);
    }

    public static T FindComponent<T>(this Component root, string childPath) {
        return FindComponent<T>(root.gameObject, childPath);
    }

    /// <summary>Adds a listener for one pointer event to the object's EventTrigger.</summary>
    public static void SetupEventTrigger(this GameObject go, Action<BaseEventData> callback, EventTriggerType type) {
        EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(data => callback(data));
        trigger.triggers.Add(entry);
    }

    public static void SetLayer(this GameObject go, string layerName) {
        go.layer = LayerMask.NameToLayer(layerName);
    }
}

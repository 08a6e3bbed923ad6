/*
 * RequestWindow looks the window up among registered ones, dropping entries whose object is gone.
 * If none matches, it instantiates the layout and looks again, so the new window must register
 * itself during instantiation, such as in Awake. The shown window gets the next order number and
 * its ShowWindow receives the source tag and parameters. HideWindow marks the entry inactive with
 * order -1 and deactivates the object.
 */
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Components;
using SeldaDex.Utils;

namespace SeldaDex.Views {
    /// <summary>
    /// Opens windows by identifier and domain. A window not yet in the scene is built from the
    /// Resources layout "Windows/ID"; "Global" windows outlive scene changes. The last shown window
    /// has the highest order.
    /// </summary>
    public static class WindowManager {
        public const string GLOBAL_DOMAIN = "Global";

        private static List<WindowInfo> windows = new List<WindowInfo>();
        private static int orderCounter;

        public static void RegisterWindow(WindowInfo info) {
            // Registering the same identifier and domain again replaces the old entry, so the list
            // holds at most one per pair.
            windows.RemoveAll(w => w.windowObject == null || (w.windowIdentifier == info.windowIdentifier && w.windowDomain == info.windowDomain));
            windows.Add(info);
        }

        private static WindowInfo FindWindow(string windowId, string domain) {
            windows.RemoveAll(w => w.windowObject == null);
            return windows.Find(w => w.windowIdentifier == windowId && w.windowDomain == domain);
        }

        public static void RequestWindow(string windowId, string domain, string sourceTag, Dictionary<string, object> windowParams) {
            WindowInfo info = FindWindow(windowId, domain);
            if (info == null) {
                GameObject layout = ResourceUtils.LoadResource<GameObject>("Windows/" + windowId);
                if (layout == null) {
                    // A missing layout is ignored without a log.
                    return;
                }
                GameObject window = Object.Instantiate(layout);
                window.name = windowId;
                if (domain == GLOBAL_DOMAIN) {
                    Object.DontDestroyOnLoad(window);
                }
                info = FindWindow(windowId, domain);
                if (info == null) {
                    LogUtils.LogError("Window layout has no ViewWindow for " + windowId + " in " + domain);
                    return;
                }
            }
            info.isActive = true;
            // Orders only grow: showing A, then B, then A again gives 1, 2, 3, so A ends on top.
            info.windowOrder = ++orderCounter;
            info.windowObject.ShowWindow(sourceTag, windowParams);
        }

        internal static void HideWindow(ViewWindow window) {
            WindowInfo info = windows.Find(w => w.windowObject == window);
            if (info != null) {
                info.isActive = false;
                info.windowOrder = -1;
            }
            window.gameObject.SetActive(false);
        }
    }
}

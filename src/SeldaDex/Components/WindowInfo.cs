using UnityEngine;

using SeldaDex.Views;
using SeldaDex.Basics;

namespace SeldaDex.Components {
    /* ================================================================= *
    * Contains information about the window, such as object name, 
    * view name, view identifier, etc.
    * Each view window instance should fire this class when they create.
    * ================================================================= */
    public class WindowInfo {
        public string objectName;
        public string windowName;
        public string windowCategory;
        public string windowIdentifier;
        public string windowDomain;

        public ViewWindow windowObject;
        public int windowOrder;
        public bool isStatic;
        public bool isActive;
        
        public WindowInfo(ViewWindow window, bool isStatic) {
            objectName = window.name;
            windowName = window.viewName;
            windowCategory = window.viewCategory;
            
            // The window must carry an ObjectIdentifier. If GetComponent finds none, reading
            // ObjectID on the next line throws.
            ObjectIdentifier objIdt = window.GetComponent<ObjectIdentifier>();
            windowIdentifier = objIdt.ObjectID;
            windowDomain = objIdt.ObjectDomain;

            windowObject = window;
            // -1 marks a window whose order has not been assigned yet.
            windowOrder = -1;   // before get assign
            this.isStatic = isStatic;
            // New entries start inactive, whether static or not.
            isActive = false;
        }
    }
}

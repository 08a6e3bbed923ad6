using UnityEngine;

namespace SeldaDex.Basics {
    /// <summary>
    /// Names an object within its domain (a scene name, or "Global"), so that ObjectManagement
    /// and the window system can find it. TagName is the address of its events.
    /// </summary>
    public class ObjectIdentifier : MonoBehaviour {
        public string ObjectID;
        public string ObjectDomain;

        public string TagName {
            get { return string.Format("{0}@{1}", ObjectID, ObjectDomain); }
        }

        private void Awake() {
            if (!string.IsNullOrEmpty(ObjectID)) {
                ObjectManagement.RegisterObject(this);
            }
        }

        private void OnDestroy() {
            ObjectManagement.UnregisterObject(this);
        }
    }
}

/*
 * Picks as ListTop the active object nearest the avatar's rigidbody, comparing squared distances
 * so no square root is needed.
 */
using UnityEngine;

public class InteractableCollection : ActiveObjectCollection {

    private Rigidbody2D avatarRigid;

    public float minDistance {get; protected set;}

    public void SetupRigid(Rigidbody2D rigid)
    {
        avatarRigid = rigid;
    }

    public override void UpdateListTop() {
        // SetupRigid must run first; minDistance holds a squared distance, and with no active
        // objects it stays float.MaxValue and ListTop stays null.
        minDistance = float.MaxValue;
        ListTop = null;
        for (int i = 0; i < activeObjects.Count; i++) {
            Vector2 relPos = activeObjects[i].transform.position;
            relPos -= avatarRigid.position;
            if (minDistance > relPos.sqrMagnitude) {
                minDistance = relPos.sqrMagnitude;
                ListTop = activeObjects[i];
            }
        }
    }

    
}

/*
 * After Space is first pressed, moves the object along world left at 5 units per second every
 * frame; nothing stops it.
 */
using UnityEngine;

public class SimpleMove : MyBehaviour {
    bool startMove;

    void Start () {
        
    }
    
    void Update () {
        if (Input.GetKeyDown(KeyCode.Space)) {
            startMove = true;
        }

        if (startMove) {
            var vectorMove = cacheTransform.InverseTransformDirection(Vector3.left);
            cacheTransform.Translate(vectorMove*5*Time.deltaTime);
        }
    }
}

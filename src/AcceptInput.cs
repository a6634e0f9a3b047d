/*
 * Callbacks for an object that reacts to a touch starting, hovering, leaving and ending.
 */
using UnityEngine;

interface AcceptInput
{

    void OnTouchStart();
    void OnTouchHoverIn();
    void OnTouchHover(Vector3 lastPos, Vector3 direction);
    void OnTouchHoverOut();
    void OnTouchEnd(GameObject startObject, Vector3 lastPos);
}

/*
 * Animates and adjusts a stage backdrop. Move sets a new x target for moveablePart, and Update
 * then eases the part from its start position toward the target over the given time, using
 * moveCurve. AddShake puts the shakable objects back in place and shakes the ground through
 * iTween. CompensateForCamera scales the shakable objects to suit the screen's aspect ratio.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Stage : MonoBehaviour
{
    //The part that can animate
    public GameObject moveablePart;
    [NonSerialized]
    private Vector3 targetPosition;
    [NonSerialized]
    private Vector3 currentPosition;


    //Objects that can shake, put ground here too...
    public List<OriginalPositionStore> shakableObjects = new List<OriginalPositionStore>();

    //Only ground here so there are no elevated pieces of geometry
    public List<GameObject> ground = new List<GameObject>();

    //The min and max position of the moveablePart
    public Vector2 minMaxMovePosition = new Vector2(-4.1f, 5.0f);

    public AnimationCurve moveCurve = new AnimationCurve(new Keyframe[2] { new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f) });

    /// <summary>
    /// moveDuration starts above maxMoveDuration, so Update moves nothing until Move is called.
    /// </summary>
    [NonSerialized]
    private float moveDuration = 10.0f;
    [NonSerialized]
    private float maxMoveDuration = 1.0f;

    void Start()
    {
    }

    void Reset()
    {
        // Unity's editor Reset callback collects the position stores from all children, inactive
        // ones included, and appends them to the list each time it runs.
        shakableObjects.AddRange(GetComponentsInChildren<OriginalPositionStore>(true));
    }

    void Update()
    {

        // Movement stops once the elapsed time reaches the duration. A time of zero or less never
        // moves the part.
        if (maxMoveDuration > 0.0f && moveDuration < maxMoveDuration)
        {
            moveDuration += Time.deltaTime;
            // Clamp01 keeps the curve input at 1 when the last frame overshoots the duration.
            moveablePart.transform.localPosition = Vector3.Lerp(currentPosition, targetPosition, moveCurve.Evaluate(Mathf.Clamp01(moveDuration / maxMoveDuration)));
        }
    }

    public void AddShake(float power, float time)
    {
        //Send in power as a positive value or negative value
        for (int i = 0; i < shakableObjects.Count; ++i)
        {
            shakableObjects[i].ResetPosition();
        }

        for (int i = 0; i < ground.Count; ++i)
        {
            // The shake amount is 0.025 × power on x and y. A power of 2 gives 0.05; a negative
            // power flips the direction.
            iTween.ShakePosition(ground[i], new Vector3(1.0f, 1.0f, 0.0f) * 0.025f * power, time);
        }
    }

    public void Move(Vector3 direction, float time)
    {
        moveDuration = 0.0f;
        maxMoveDuration = time;
        currentPosition = moveablePart.transform.localPosition;
        // The new move starts from halfway between the old target and the current x. For example,
        // a target of 4 and a current x of 2 give 3; adding a direction.x of 1 gives a target of
        // 4, which is then limited by minMaxMovePosition.
        float x = Mathf.Lerp(targetPosition.x, currentPosition.x, 0.5f);
        targetPosition = moveablePart.transform.localPosition;
        targetPosition.x = (x + direction.x).Clamp(minMaxMovePosition);
    }

    public void CompensateForCamera()
    {
        float minAr = 9.0f / 16.0f;
        float maxAr = 3.0f / 4.0f;
        float ar = ((float)Screen.width / Screen.height);
        // As the aspect ratio goes from 9:16 (0.5625) toward 3:4 (0.75), s goes from 1 toward
        // 1.351351.
        float s = Mathf.Lerp(1.0f, 1.351351f, ar.ReverseLerp(minAr, maxAr));

        for (int i = 0; i < shakableObjects.Count; ++i)
        {
            // Skips the stage's own object. Every other scale is multiplied, so repeated calls
            // compound.
            if (shakableObjects[i].gameObject == this.gameObject)
                continue;

            shakableObjects[i].transform.localScale *= s;
        }
    }
}

using UnityEngine;

/// <summary>
/// Moves, rotates and scales this object toward another object over maxDuration seconds of scaled
/// game time.
/// </summary>
public class SmoothMover : MonoBehaviour {

    private Vector3 startPosition;
    private Vector3 startScale;
    private Quaternion startRotation;
    private GameObject moveTo;
    public float maxDuration = 1f;
    private float duration = float.MaxValue;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // Runs only between a MoveTo call and the end of the move; duration starts above any
        // maxDuration, so nothing moves until MoveTo is called.
        if (this.duration < this.maxDuration) {
            this.duration += Time.deltaTime;
            // Clamping makes the last frame land exactly on the target, with t equal to 1.
            if (this.duration > this.maxDuration) {
                this.duration = this.maxDuration;
            }

            transform.rotation = Quaternion.Slerp(this.startRotation, this.moveTo.transform.rotation, this.duration / this.maxDuration);
            transform.position = Vector3.Lerp(this.startPosition, this.moveTo.transform.position, this.duration / this.maxDuration);
            // The start scale is the world scale while the target scale is local, so the two match
            // only when neither sits under a scaled parent.
            Vector3 scale = this.moveTo.transform.localScale.FlipDir(this.startScale);
            transform.localScale = Vector3.Slerp(this.startScale, scale, this.duration / this.maxDuration);
        }
    }

    public bool IsDone() {
        return this.duration >= this.maxDuration;
    }

    /// <summary>
    /// Restarts from the current pose; calling it again mid-move starts a fresh blend from wherever
    /// the object is now.
    /// </summary>
    public void MoveTo(GameObject targetObj) {
        this.duration = 0;
        this.moveTo = targetObj;
        this.startPosition = transform.position;
        this.startRotation = transform.rotation;
        this.startScale = transform.lossyScale;
    }
}

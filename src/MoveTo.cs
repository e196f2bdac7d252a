using UnityEngine;

/// <summary>
/// Moves the local position and rotation from where they are to a target, evenly over the given
/// seconds. A new call replaces the running move; what a call doesn't name stays as it is.
/// </summary>
public class MoveTo : MonoBehaviour {
    private Vector3 startPosition, targetPosition;
    private Quaternion startRotation, targetRotation;
    private float startTime, duration;
    private bool moving;

    public void MoveToPosition(Vector3 position, float seconds) {
        MoveToPositionRotation(position, transform.rotation, seconds);
    }

    public void MoveToRotation(Quaternion rotation, float seconds) {
        MoveToPositionRotation(transform.localPosition, rotation, seconds);
    }

    public void MoveToPositionRotation(Vector3 position, Quaternion rotation, float seconds) {
        startPosition = transform.localPosition;
        startRotation = transform.rotation;
        targetPosition = position;
        targetRotation = rotation;
        startTime = Time.time;
        duration = seconds;
        moving = true;
    }

    void Update() {
        if (moving) {
            float t = duration > 0 ? (Time.time - startTime) / duration : 1f;
            transform.localPosition = Vector3.Lerp(startPosition, targetPosition, t);
            transform.rotation = Quaternion.Lerp(startRotation, targetRotation, t);
            moving = t < 1f;
        }
    }
}

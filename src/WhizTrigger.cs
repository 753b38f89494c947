/*
 * Casts a ray to each side of the object's forward direction against the Buildings layer and calls
 * the spawn manager's PlayWhizby at building hits. Sides alternate by frame and each keeps its own
 * debounce time and last hit point, so a side fires at most once per 0.15 seconds and only when
 * its hit point has moved beyond distanceThreshold.
 */
using UnityEngine;

public class WhizTrigger : MonoBehaviour 
{
    public float rayDistance = 50.0f;

    [Range(0,90)]
    public float angle = 45.0f;
    
    public float distanceThreshold = 5.0f;

    /// <summary>
    /// Seconds a side waits after firing before it may fire again.
    /// </summary>
    static float MIN_WHIZ_DEBOUNCE_PER_SIDE = 0.15f;

    Vector3 lastHitLeft;
    Vector3 lastHitRight;
    bool testLeft = false;
    float leftDebounce;
    float rightDebounce;

    Transform _transform;

    void Awake()
    {
        _transform = transform;

        // Starting from the object's own position means a first hit must lie more than
        // distanceThreshold away from it.
        lastHitLeft = _transform.position;
        lastHitRight = _transform.position;
    }

    void Update()
    {
        float time = Time.time;

        // We test left and right on alternating frames to save performance.
        if(testLeft)
        {
            if(time > leftDebounce && TestRay(ref lastHitLeft, -angle))
            {
                leftDebounce = time + MIN_WHIZ_DEBOUNCE_PER_SIDE;
            }
        }
        else
        {
            if(time > rightDebounce && TestRay(ref lastHitRight, angle))
            {
                rightDebounce = time + MIN_WHIZ_DEBOUNCE_PER_SIDE;
            }
        }

        // Flip frames on each call.
        testLeft = !testLeft;
    }

    bool TestRay(ref Vector3 lastHit, float testAngle)
    {
        // Rotates forward about the vertical axis; a negative angle gives the left ray and a
        // positive one the right.
        Vector3 rayDir = Quaternion.Euler(0, testAngle, 0) * _transform.forward;

        RaycastHit rHit;
        if(Physics.Raycast(_transform.position, rayDir, out rHit, rayDistance, 1 << LayerMask.NameToLayer("Buildings")))
        {
            // The hit must move more than distanceThreshold from the previous one, so a ray
            // resting on one wall does not retrigger.
            if(Vector3.Distance(lastHit, rHit.point) > distanceThreshold)
            {
                lastHit = rHit.point;
                GameState.Instance().spawnManager.PlayWhizby(rHit.point, 0.0f);
                return true;
            }
        }

        return false;
    }

    void OnDrawGizmos()
    {
        // Draws both test rays in the editor with the same angles and length that TestRay uses.
        Vector3 rayDir = Quaternion.Euler(0, -angle, 0) * transform.forward;
        Gizmos.DrawRay(transform.position, rayDir * rayDistance);

        rayDir = Quaternion.Euler(0, angle, 0) * transform.forward;
        Gizmos.DrawRay(transform.position, rayDir * rayDistance);
    }
}

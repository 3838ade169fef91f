/*
 * While the left button is held with Ring selected, grows a line from RingCenter toward the
 * camera's aim point at RingSpeed units per second and carries Pusher along its moving end. Update
 * starts the line on press through ShootRing and ends it on release through StopRing. LateUpdate
 * extends the line every frame while isDrawingLine is set. StopRing hides the line, makes Pusher
 * kinematic and moves it back to the line's start.
 */
using UnityEngine;

public class Ring : MonoBehaviour
{
    public Camera CameraModel;
    public GameObject RingCenter;
    public GameObject Pusher;
    public LineRenderer LineRenderer;
    public LayerMask ImpactLayers;
    private float maxRingDistance = 50f;
    private float RingSpeed = 100f;
    private PlayerWeapons pw;
    private Vector3 targetPosition;
    /// <summary>
    /// ShootRing sets this flag and StopRing clears it; it gates the work in LateUpdate.
    /// </summary>
    private bool isDrawingLine;

    private void Awake()
    {
        pw = GetComponent<PlayerWeapons>();
    }

    // Update is called once per frame
    void Update()
    {
        if(pw.getCurrentWeapon() == "Ring")
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Stopping first resets any line left from an earlier press before the new one
                // starts.
                StopRing();
                ShootRing();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                StopRing();
            }
        }
    }

    void ShootRing()
    {
        isDrawingLine = true;
        LineRenderer.enabled = true;
        LineRenderer.SetPosition(0, RingCenter.transform.position);
        // Both ends start at the center, so the line grows from zero length.
        LineRenderer.SetPosition(1, RingCenter.transform.position);
    }

    void LateUpdate()
    {
        if (isDrawingLine)
        {
            if (Input.GetMouseButton(0))
            {
                // The target is recomputed each frame, so the line's end follows where the camera
                // currently points.
                UpdateTargetPosition(); // to make that ring goes straight
                LineRenderer.SetPosition(0, RingCenter.transform.position);
                float distanceToTarget = Vector3.Distance(RingCenter.transform.position, targetPosition);
                // At RingSpeed 100 and 60 fps the end moves about 1.67 units per frame, so
                // reaching a target 50 units away takes about 30 frames.
                float distanceTraveled = RingSpeed * Time.deltaTime;

                if (distanceTraveled >= distanceToTarget)
                {
                    // Within one frame's step, the end is placed exactly on the target.
                    LineRenderer.SetPosition(1, targetPosition);
                }
                else
                {
                    Vector3 newPosition = Vector3.MoveTowards(LineRenderer.GetPosition(1), targetPosition, distanceTraveled);
                    LineRenderer.SetPosition(1, newPosition);
                }
                // Pusher is non-kinematic only while the line is held, then moved to the line's
                // end each frame.
                Pusher.GetComponent<Rigidbody>().isKinematic = false;
                Pusher.transform.position = LineRenderer.GetPosition(1);
            }
            else
            {
                // LateUpdate does not check the weapon, so after a weapon switch this branch is
                // what ends the line on release.
                StopRing();
            }
        }
    }

    void UpdateTargetPosition()
    {
        RaycastHit hit;
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out hit, maxRingDistance, ImpactLayers))
        {
            targetPosition = hit.point;
        }
        else
        {
            // With no hit, the target is maxRingDistance (50 units) along the camera's forward.
            targetPosition = CameraModel.transform.position + CameraModel.transform.forward * maxRingDistance;
        }
    }

    void StopRing()
    {
        isDrawingLine = false;
        LineRenderer.enabled = false;
        Pusher.GetComponent<Rigidbody>().isKinematic = true;
        // Position 0 is RingCenter's position as set in the last LateUpdate.
        Pusher.transform.position = LineRenderer.GetPosition(0);
    }
}

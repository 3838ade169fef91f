/*
 * Fires one bullet from the tip toward the point under the camera's center ray, blocks further
 * shots during a spin animation, and culls bullets each frame. Update checks the selected weapon
 * through PlayerWeapons. On a click with canShoot set, it calls ShootShotgun, clears canShoot and
 * starts the reload coroutine. reload spins ShotgunModel for rotationDuration, then restores its
 * rotation and sets canShoot again. ProjectileShotgun runs every frame, whatever weapon is
 * selected. It shares the bullets list with ShootShotgun and removes entries that are destroyed,
 * too far away or near the limit layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shotgun : MonoBehaviour
{
    public Camera CameraModel;
    public GameObject ShotgunModel;
    public GameObject bulletPrefab;
    public GameObject ShotgunTip;
    public LayerMask ImpactLayers;
    public float maxBulletDistance = 300f;
    public float BulletSpeed = 65f;
    private PlayerWeapons pw;
    private bool canShoot = true;
    /// <summary>
    /// Degrees per second around the model's local X axis; over 0.5 s this gives roughly 350
    /// degrees, slightly more or less depending on frame times.
    /// </summary>
    private float rotationSpeed = 700f;
    private float rotationDuration = 0.5f;
    /// <summary>
    /// Holds every bullet ShootShotgun spawned; entries read as null once Unity destroys them.
    /// </summary>
    private List<GameObject> bullets = new List<GameObject>();
    public LayerMask limitLayer;
    private Collider[] hitColliders;

    private void Awake()
    {
        pw = GetComponent<PlayerWeapons>();
    }

    // Update is called once per frame
    void Update()
    {
        if (pw.getCurrentWeapon() == "Shotgun")
        {
            if (Input.GetMouseButtonDown(0) && canShoot)
            {
                ShootShotgun();
                canShoot = false;
                // canShoot is cleared before the coroutine starts and only reload sets it back, so
                // the cooldown lasts about rotationDuration.
                StartCoroutine(reload());
            }
        }
        // Runs regardless of the selected weapon so bullets already in flight keep being culled.
        ProjectileShotgun();
    }

    private void ShootShotgun()
    {
        RaycastHit hit;
        // The ray starts at the camera, so the bullet heads from the tip toward the crosshair
        // target rather than straight along the tip's forward.
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out hit, maxBulletDistance, ImpactLayers))
        {
            GameObject bullet = Instantiate(bulletPrefab);
            bullet.transform.SetPositionAndRotation(ShotgunTip.transform.position, ShotgunTip.transform.rotation);
            bullets.Add(bullet);

            Rigidbody bulletRigidbody = bullet.GetComponent<Rigidbody>();
            // Gravity off plus zeroed velocity means one impulse sets a constant straight speed of
            // BulletSpeed divided by the Rigidbody's mass.
            bulletRigidbody.useGravity = false;
            bulletRigidbody.velocity = Vector3.zero;
            bulletRigidbody.angularVelocity = Vector3.zero;
            Vector3 directionToShoot = hit.point - ShotgunTip.transform.position;
            bulletRigidbody.AddForce(directionToShoot.normalized * BulletSpeed, ForceMode.Impulse);

            // This limits a bullet's lifetime to 10 s even if it never meets a distance or layer
            // check.
            Destroy(bullet, 10f);
        }
        else
        {
            // With no hit, the aim point is maxBulletDistance along the camera's forward, for
            // example 300 units ahead.
            hit.point = CameraModel.transform.position + CameraModel.transform.forward * maxBulletDistance;
            GameObject bullet = Instantiate(bulletPrefab);
            bullet.transform.SetPositionAndRotation(ShotgunTip.transform.position, ShotgunTip.transform.rotation);
            bullets.Add(bullet);

            Rigidbody bulletRigidbody = bullet.GetComponent<Rigidbody>();
            bulletRigidbody.useGravity = false;
            bulletRigidbody.velocity = Vector3.zero;
            bulletRigidbody.angularVelocity = Vector3.zero;
            Vector3 directionToShoot = hit.point - ShotgunTip.transform.position;
            bulletRigidbody.AddForce(directionToShoot.normalized * BulletSpeed, ForceMode.Impulse);

            Destroy(bullet, 10f);
        }
    }

    private void ProjectileShotgun()
    {
        for (int i = 0; i < bullets.Count; i++)
        {
            GameObject bullet = bullets[i];

            // Check if this bullet instance is null (not found or destroyed already)
            if (bullet == null)
            {
                bullets.RemoveAt(i);
                // Stepping back keeps the element that shifted into slot i from being skipped.
                i--; // Adjust index after removal
                continue;
            }

            // Check distance from player
            if (Vector3.Distance(bullet.transform.position, ShotgunTip.transform.position) >= maxBulletDistance)
            {
                Destroy(bullet);
                bullets.RemoveAt(i);
                i--; // Adjust index after removal
            }

            // A collider on limitLayer within 5 units destroys the bullet; the list entry is
            // removed once it reads as null on a later frame.
            hitColliders = Physics.OverlapSphere(bullet.transform.position, 5f, limitLayer);
            if (hitColliders.Length != 0)
            {
                Destroy(bullet);
            }
        }
    }
    private IEnumerator reload()
    {
        // The starting local rotation is saved so the model snaps back exactly, whatever the
        // accumulated frame steps added up to.
        Quaternion initialRotation = ShotgunModel.transform.localRotation;

        float elapsedTime = 0f;

        // At 60 fps this loop runs about 30 frames, turning about 11.7 degrees per frame.
        while (elapsedTime < rotationDuration)
        {
            float step = rotationSpeed * Time.deltaTime;
            ShotgunModel.transform.Rotate(Vector3.right, step);

            elapsedTime += Time.deltaTime;

            // Yielding null resumes the loop on the next frame.
            yield return null;
        }

        ShotgunModel.transform.localRotation = initialRotation;
        StopCoroutine(reload());
        // Firing is re-enabled only after the model is back at its saved rotation.
        canShoot = true;
    }
}

/*
 * Fires a rocket from the tip toward the point under the camera's center ray, limits how often it
 * can fire, and culls rockets each frame. Update reads the selected weapon from PlayerWeapons. On
 * a click it calls ShootRPG, which hides the tip, and schedules reload, which shows the tip again
 * and re-arms firing after 0.5 s. ProjectileRPG runs every frame whatever weapon is selected. It
 * walks the shared rockets list, drops destroyed entries and destroys rockets that flew too far or
 * came near the limit layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class RPG : MonoBehaviour
{
    public Camera CameraModel;
    public GameObject RocketPrefab;
    public GameObject rpgTip;
    public LayerMask ImpactLayers;
    public float maxRocketDistance = 300f;
    public float rocketSpeed = 50f;
    private PlayerWeapons pw;
    private bool canShoot = true;
    /// <summary>
    /// Holds every rocket ShootRPG spawned; an entry reads as null once Unity destroys its object,
    /// and ProjectileRPG removes it on a later pass.
    /// </summary>
    private List<GameObject> rockets = new List<GameObject>();
    public LayerMask limitLayer;
    private Collider[] hitColliders;


    private void Awake()
    {
        // Update dereferences pw every frame, so the PlayerWeapons component must sit on the same
        // GameObject.
        pw = GetComponent<PlayerWeapons>();
    }

    // Update is called once per frame
    void Update()
    {
        if (pw.getCurrentWeapon() == "RPG")
        {
            if (Input.GetMouseButtonDown(0) && canShoot)
            {
                ShootRPG();
                canShoot = false;
                // Invoke looks up reload by this string, so the name here and the method name must
                // match.
                Invoke("reload", 0.5f);
            }
        }
        // Called outside the weapon check so rockets already in flight are still culled after
        // switching weapons.
        ProjectileRPG();
    }

    private void ShootRPG()
    {
        rpgTip.SetActive(false);
        RaycastHit hit;
        // The ray starts at the camera, not the tip, so the rocket flies from the tip toward
        // whatever the crosshair points at.
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out hit, maxRocketDistance, ImpactLayers))
        {
            GameObject rocket = Instantiate(RocketPrefab);
            rocket.transform.SetPositionAndRotation(rpgTip.transform.position, rpgTip.transform.rotation);
            rockets.Add(rocket);

            Rigidbody rocketRigidbody = rocket.GetComponent<Rigidbody>();
            // With gravity off and velocity cleared, the single impulse gives a constant straight
            // flight at rocketSpeed divided by the Rigidbody's mass.
            rocketRigidbody.useGravity = false;
            rocketRigidbody.velocity = Vector3.zero;
            rocketRigidbody.angularVelocity = Vector3.zero;
            Vector3 directionToShoot = hit.point - rpgTip.transform.position;
            rocketRigidbody.AddForce(directionToShoot.normalized * rocketSpeed, ForceMode.Impulse);

            Destroy(rocket, 10f);
        }
        else
        {
            // With no hit, the rocket aims at a point maxRocketDistance along the camera's
            // forward, for example 300 units ahead.
            hit.point = CameraModel.transform.position + CameraModel.transform.forward * maxRocketDistance;
            GameObject rocket = Instantiate(RocketPrefab);
            rocket.transform.SetPositionAndRotation(rpgTip.transform.position, rpgTip.transform.rotation);
            rockets.Add(rocket);

            Rigidbody rocketRigidbody = rocket.GetComponent<Rigidbody>();
            rocketRigidbody.useGravity = false;
            rocketRigidbody.velocity = Vector3.zero;
            rocketRigidbody.angularVelocity = Vector3.zero;
            Vector3 directionToShoot = hit.point - rpgTip.transform.position;
            rocketRigidbody.AddForce(directionToShoot.normalized * rocketSpeed, ForceMode.Impulse);

            Destroy(rocket, 10f);
        }
    }

    private void ProjectileRPG()
    {
        for (int i = 0; i < rockets.Count; i++)
        {
            GameObject rocket = rockets[i];

            // Check if this rocket instance is null (not found or destroyed already)
            if (rocket == null)
            {
                rockets.RemoveAt(i);
                // Stepping back makes the next iteration read the element that shifted into slot
                // i.
                i--; // Adjust index after removal
                continue;
            }

            // Check distance from player
            if (Vector3.Distance(rocket.transform.position, rpgTip.transform.position) >= maxRocketDistance)
            {
                Destroy(rocket);
                rockets.RemoveAt(i);
                i--; // Adjust index after removal
            }

            // Any collider on limitLayer within 5 units destroys the rocket; its entry stays in
            // the list until it reads as null and is removed on a later frame.
            hitColliders = Physics.OverlapSphere(rocket.transform.position, 5f, limitLayer);
            if(hitColliders.Length != 0)
            {
                Destroy(rocket);
            }
        }
    }
    private void reload()
    {
        rpgTip.SetActive(true);
        canShoot = true;
    }
}

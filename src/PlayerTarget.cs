/*
 * Handles lock-on targeting. Pressing TargetFocus locks the nearest layer-7 collider in range by
 * adding its TargetFocus child to the Cinemachine target group. It also spawns a cursor above the
 * enemy at the height of its collider. Update moves the cursor with the enemy and breaks the lock
 * when it leaves the radius. Every unlock is broadcast as "RemoveFromTargetGroupe", which this
 * component also listens for.
 */
using UnityEngine;
using Cinemachine;

public class PlayerTarget : MonoBehaviour
{
    [Header("Camera Manager Object")]
    [SerializeField]
    private CinemachineTargetGroup targetGroupe;

    /// <summary>
    /// Lock radius, within which an enemy is locked and beyond which the lock is dropped.
    /// </summary>
    [SerializeField]
    private int raduisTargetFocus = 15;

    [SerializeField]
    private bool seeTargetEditor;

    public bool isTargetFocus = false;

    public GameObject cursorPrefab;

    private GameObject currentTarget;
    private GameObject cursorSpawn;

    public GameObject currentEnemie;

    private CapsuleCollider capsule;
    private SphereCollider sphere;
    private BoxCollider box;

    private float timeToFocus;

    private float sizeOfTarget;

    void Start()
    {
        EventManager.AddListener("RemoveFromTargetGroupe", RemoveFromTargetGroupe);
        targetGroupe = GameObject.Find("CameraManager").GetComponent<CinemachineTargetGroup>();
    }
    private void OnDestroy()
    {
        EventManager.RemoveListener("RemoveFromTargetGroupe", RemoveFromTargetGroupe);
    }

    void Update()
    {
        FocusTarget();

        if (isTargetFocus && currentEnemie != null)
        {
            // The cursor sits 0.2 units above the collider's height, measured from the enemy's
            // pivot.
            cursorSpawn.transform.position = currentEnemie.transform.position + new Vector3(0, sizeOfTarget + 0.2f, 0);

            // Drops the lock once the enemy is beyond the lock radius.
            if (Vector3.Distance(transform.position, currentEnemie.transform.position) > raduisTargetFocus)
            {
                EventManager.TriggerEvent("RemoveFromTargetGroupe");
            }
        }
    }

    public void FocusTarget()
    {
        if (timeToFocus < 2)
        {
            timeToFocus += Time.deltaTime;
        }

        if (Input.GetButtonDown("TargetFocus"))
        {
            if (!isTargetFocus)
            {
                AddToTargetGroupe();
            }
            else
            {
                EventManager.TriggerEvent("RemoveFromTargetGroupe");
            }
        }
    }

    public void AddToTargetGroupe()
    {
        float minDist = float.MaxValue;

        // Distance is measured to each collider's object pivot. Every candidate must have a
        // TargetFocus component on itself or a child.
        foreach (Collider col in Physics.OverlapSphere(transform.position, raduisTargetFocus, 1 << 7))
        {
            GameObject go = col.gameObject;
            float dist = Vector3.Distance(transform.position, go.transform.position);
            if (dist < minDist)
            {
                minDist = dist;
                currentTarget = go.GetComponentInChildren<TargetFocus>().gameObject;
                currentEnemie = go;
            }
        }

        // With nothing in range, currentTarget stays null and no lock is made.
        if (currentTarget != null)
        {
            Debug.Log(currentTarget.name);
            isTargetFocus = true;
            EventManager.TriggerEvent("OnCameraChangeTargets");
            // Added with weight 1 and radius 0.
            targetGroupe.AddMember(currentTarget.transform, 1, 0);
            cursorSpawn = Instantiate(cursorPrefab, currentEnemie.transform.position, Quaternion.identity);

            GetSizeOfTarget();
        }
    }

    public void RemoveFromTargetGroupe(ParamList _param)
    {
        // The guard makes a repeated or foreign event harmless when nothing is locked.
        if (isTargetFocus)
        {
            EventManager.TriggerEvent("OnCameraChangeTargets");
            targetGroupe.RemoveMember(currentTarget.transform);
            currentTarget = null;
            Destroy(cursorSpawn);
            sizeOfTarget = 0;
            cursorSpawn = null;
            currentEnemie = null;
            isTargetFocus = false;
            capsule = null; sphere = null; box = null;
        }
    }

    /// <summary>
    /// Checks CapsuleCollider, then SphereCollider, then BoxCollider, and uses the first found:
    /// capsule height, sphere diameter or box y size. A sphere of radius 0.5 gives 1, placing the
    /// cursor 1.2 above the pivot. With none found it logs an error and uses 0.
    /// </summary>
    private void GetSizeOfTarget()
    {
        float size = 0;
        capsule = currentEnemie.GetComponent<CapsuleCollider>();
        if (capsule == null)
        {
            sphere = currentEnemie.GetComponent<SphereCollider>();
            if (sphere == null)
            {
                box = currentEnemie.GetComponent<BoxCollider>();
                if (box == null)
                {
                    Debug.LogError("Collider Of the Target Can't Find !");
                }
                else
                {
                    size = box.size.y;
                }
            }
            else
            {
                size = sphere.radius * 2;
            }
        }
        else
        {
            size = capsule.height;
        }

        sizeOfTarget = size;
    }
}

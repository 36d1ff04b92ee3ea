/*
 * Places a panel above an anchor on request and, every frame, turns it to the camera's yaw and
 * writes an opacity to its material's _Alpha property from the player's ground distance.
 */
using UnityEngine;

public class InteractionPanel : MonoBehaviour
{
    //Variables
    Material mat;
    Transform playerTransform;

    float alpha= 0;
    public float distanceToPlayer = 0;

    //Functions
    void Start()
    {
        playerTransform = GameObject.Find("Player").transform;
        if (playerTransform == null) Debug.LogError("Player not found");
        mat = GetComponent<MeshRenderer>().material;
        if (mat == null) Debug.LogError("Material not found");
    }
    void Update()
    {
        // Only the yaw is copied, so the panel stays upright.
        transform.rotation = Quaternion.Euler(0, Camera.main.transform.rotation.eulerAngles.y, 0);
        // Measured on the ground (x and z), so the panel's height above its anchor does not count.
        distanceToPlayer = Vector2.Distance(new Vector2(playerTransform.position.x, playerTransform.position.z),
            new Vector2(transform.position.x, transform.position.z));
        // Mathf.Lerp clamps its factor, so alpha stays 1 up to 2.5 units and is 0 from 5 units on;
        // at 3.75 units it is 0.5.
        if (distanceToPlayer > 7.5f)
            alpha = 0;
        else if (distanceToPlayer < 2)
            alpha = 1;
        else
            alpha = Mathf.Lerp(1, 0, (distanceToPlayer - 2.5f)/2.5f);

        mat.SetFloat("_Alpha", alpha);
    }
    public void SetAnchor(Transform transform)
    {
        this.transform.position = transform.position;
        this.transform.position += new Vector3(0, 2.5f, 0);
    }
    public void UnsetAnchor()
    {
        // Moves the panel far away rather than disabling it, so Update keeps running on it.
        transform.position = new Vector3(-1000, -1000, 0);
    }
}

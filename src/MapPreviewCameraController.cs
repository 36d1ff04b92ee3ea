/*
 * Orthographic map camera that follows the player at a fixed height of 50 and keeps its starting
 * horizontal offset from the player; the scroll wheel zooms and dragging with the left mouse
 * button pans.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MapPreviewCameraController : MonoBehaviour
{
    public float zoom = 5f;
    public Transform player;


    private float mapSize = 500;
    Vector2 mapPosition;
    Vector2 offset;
    Camera cam;
    void Start()
    {
        player = GameObject.Find("Player").transform;
        cam = GetComponent<Camera>();
        cam.orthographic = true;

        mapPosition = new Vector2(transform.position.x - player.position.x, transform.position.z - player.position.z);
    }

    void Update()
    {
        //Zoom
        zoom += Input.GetAxis("Mouse ScrollWheel") * 100;
        // orthographicSize is 500 minus zoom, so zoom 100 gives size 400, and the clamp keeps the
        // size at least 1.
        zoom = Mathf.Clamp(zoom, 0, mapSize - 1);

        //Drag
        if (Input.GetMouseButton(0))
        {
            // Pan speed falls as zoom grows: at zoom 100 each unit of mouse movement shifts the
            // offset by 50 / 5 = 10 units against the drag.
            offset += new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * (-50 / (zoom * 0.05f));
        }
        // The bounds grow with zoom: at zoom 100, x stays within about -16667..12500 and y within
        // about -16667..50000.
        float _offsetX = Mathf.Clamp(offset.x, -mapSize * zoom / 3, mapSize * (zoom / 4));
        float _offsetY = Mathf.Clamp(offset.y, -mapSize * zoom / 3, mapSize * zoom);
        offset = new Vector2(_offsetX, _offsetY);

        //Set Position
        if (float.IsNaN(offset.x) || float.IsNaN(offset.y))
        {
            // A NaN offset (a drag at zoom 0) is dropped; the camera's position and size stay unchanged for that frame.
            offset = Vector2.zero;
            return;
        }
        cam.transform.position = player.position + new Vector3(mapPosition.x + offset.x, 50, mapPosition.y + offset.y);
        cam.orthographicSize = mapSize - zoom;

    }

}

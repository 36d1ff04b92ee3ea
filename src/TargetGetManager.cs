/*
 * Points this object's virtual camera at the object named CameraManager, leaving LookAt unchanged
 * when no such object exists.
 */
using UnityEngine;
using Cinemachine;

public class TargetGetManager : MonoBehaviour
{
    [SerializeField] CinemachineVirtualCamera targetCamera;
    GameObject cameraManager;
    void Start()
    {
        targetCamera = GetComponent<CinemachineVirtualCamera>();
        cameraManager = GameObject.Find("CameraManager");

        if (cameraManager == null)
        {
            return;
        }

        targetCamera.LookAt = cameraManager.transform;
    }
}

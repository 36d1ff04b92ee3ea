/*
 * Keeps one persistent camera controller that switches Cinemachine virtual cameras by priority in
 * answer to named events. Awake keeps the first instance, destroys later copies and subscribes the
 * handlers. Init runs then and again on every active-scene change, finding the scene's cameras and
 * player by object name and rebuilding the lock-on target group. Handlers raise the wanted camera
 * to priority 20 (22 for the shop) and drop the others to 0, after setting the brain's default
 * blend time so the switch eases over that time. OnDestroy removes the same subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.SceneManagement;

public class CameraManager : MonoBehaviour
{
    public static CameraManager instance;

    //Joueur Informations
    [SerializeField] GameObject player;
    [SerializeField] GameObject playerHead;

    //Cameras
    [SerializeField] CinemachineVirtualCamera menuCamera; //Et pause
    [SerializeField] CinemachineVirtualCamera startCamera;
    [SerializeField] CinemachineVirtualCamera playerCamera;
    [SerializeField] CinemachineVirtualCamera targetCamera;
    [SerializeField] CinemachineVirtualCamera aimCamera;
    [SerializeField] CinemachineVirtualCamera shopCamera;
    [SerializeField] CinemachineTargetGroup targetGroupe;

    Scene scene;

    CinemachinePOV playerPOV;
    CinemachinePOV aimPOV;

    CinemachineBrain mainCamera;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Debug.LogWarning("CameraManager already exist !  Destroying new instance.");
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        Init();

        // Each loaded scene brings new objects for Init to find, so Init must rerun whenever the
        // active scene changes.
        SceneManager.activeSceneChanged += OnSceneChanged;
        DontDestroyOnLoad(gameObject);

        EventManager.AddListener("OnEnterMainMenu", EnableMainMenuCamera);
        EventManager.AddListener("OnEnterPaused", EnableMenuCamera);
        EventManager.AddListener("OnEnterInGame", EnableGameCamera);

        EventManager.AddListener("OnCameraChangeTargets", ToggleTargetCamera);
        EventManager.AddListener("OnCameraChangeAim", ToggleAimCamera);

        EventManager.AddListener("OnPlayerTransiFOV", PlayerTransiFOV);
        EventManager.AddListener("OnCameraChangeSensitivity", CameraSensitivity);

        EventManager.AddListener("OnShopOpened", EnableShopCamera);
        EventManager.AddListener("OnShopClosed", DisableShopCamera);
    }

    void OnSceneChanged(Scene current, Scene next)
    {
        Init();
    }

    void Init()
    {
        player = GameObject.Find("Player");
        playerHead = GameObject.Find("Head");
        mainCamera = Camera.main.GetComponent<CinemachineBrain>();

        menuCamera = GameObject.Find("Virtual Camera Menu").GetComponent<CinemachineVirtualCamera>();
        playerCamera = GameObject.Find("Virtual Camera Player").GetComponent<CinemachineVirtualCamera>();
        aimCamera = GameObject.Find("Virtual Camera Aim").GetComponent<CinemachineVirtualCamera>();
        startCamera = GameObject.Find("Virtual Camera Start").GetComponent<CinemachineVirtualCamera>();

        scene = SceneManager.GetActiveScene();

        // Scene 8 keeps the existing target group; every other scene rebuilds it holding only the
        // player head, with weight 1 and radius 0.
        if (scene.buildIndex != 8)
        {
            //Pour caméra lock sur enemis
            targetGroupe = GetComponent<CinemachineTargetGroup>();
            // Removed now rather than at the end of the frame, so the fresh group added next is
            // the only one left.
            DestroyImmediate(targetGroupe);

            targetGroupe = gameObject.AddComponent<CinemachineTargetGroup>();
            targetGroupe.AddMember(playerHead.transform, 1f, 0f);
        }

        // Only scenes 1, 2, 6 and 7 look up a target camera, and only scene 2 looks up a shop
        // camera; a field that is not looked up keeps its earlier reference.
        switch (scene.buildIndex)
        {
            case 1:
                targetCamera = GameObject.Find("Virtual Camera Target").GetComponent<CinemachineVirtualCamera>();
                break;
            case 2:
                targetCamera = GameObject.Find("Virtual Camera Target").GetComponent<CinemachineVirtualCamera>();
                shopCamera = GameObject.Find("Virtual Camera Shop").GetComponent<CinemachineVirtualCamera>();
                break;
            case 6:
                targetCamera = GameObject.Find("Virtual Camera Target").GetComponent<CinemachineVirtualCamera>();
                break;
            case 7:
                targetCamera = GameObject.Find("Virtual Camera Target").GetComponent<CinemachineVirtualCamera>();
                break;
            default:
                break;
        }

        //----Pour caméra orbitale aim
        playerPOV = playerCamera.AddCinemachineComponent<CinemachinePOV>();
        aimPOV = aimCamera.AddCinemachineComponent<CinemachinePOV>();
        playerPOV.m_VerticalAxis.m_MaxSpeed = 120;
        playerPOV.m_HorizontalAxis.m_MaxSpeed = 300;
        aimPOV.m_VerticalAxis.m_MaxSpeed = 120;
        aimPOV.m_HorizontalAxis.m_MaxSpeed = 120;
    }


    private void OnDestroy()
    {
        StopAllCoroutines();
        EventManager.RemoveListener("OnEnterMainMenu", EnableMainMenuCamera);
        EventManager.RemoveListener("OnEnterPaused", EnableMenuCamera);
        EventManager.RemoveListener("OnEnterInGame", EnableGameCamera);

        EventManager.RemoveListener("OnCameraChangeTargets", ToggleTargetCamera);
        EventManager.RemoveListener("OnCameraChangeAim", ToggleAimCamera);

        EventManager.RemoveListener("OnPlayerTransiFOV", PlayerTransiFOV);
        EventManager.RemoveListener("OnCameraChangeSensitivity", CameraSensitivity);

        EventManager.RemoveListener("OnShopOpened", EnableShopCamera);
        EventManager.RemoveListener("OnShopClosed", DisableShopCamera);


        SceneManager.activeSceneChanged -= OnSceneChanged;
    }

    //------------FOV-------------
    public void PlayerTransiFOV(ParamList _param)
    {
        // Stops a running transition so two never fight; the new one starts from the current,
        // possibly mid-way, field of view.
        StopAllCoroutines();
        // The param values must be boxed floats, or the casts throw.
        StartCoroutine(TransiFOV(playerCamera.m_Lens.FieldOfView, (float)_param["FOV"], (float)_param["Duration"]));
    }

    public void CameraSensitivity(ParamList _param)
    {
        playerPOV.m_VerticalAxis.m_MaxSpeed = (float)_param["Yvalue"];
        playerPOV.m_HorizontalAxis.m_MaxSpeed = (float)_param["Xvalue"];
    }

    IEnumerator TransiFOV(float _start, float _end, float _duration)
    {
        float timer = 0;

        while (timer < _duration)
        {
            timer += Time.deltaTime;
            float t = timer / _duration;
            // Cubic ease-out: halfway through the duration, t of 0.5 becomes 1 - 0.125 = 0.875 of
            // the change.
            t = 1f - Mathf.Pow(1f - t, 3f);
            playerCamera.m_Lens.FieldOfView = Mathf.Lerp(_start, _end, t);
            yield return null;
        }

        // Sets the exact end value, even when the duration is 0 or less and the loop never runs.
        playerCamera.m_Lens.FieldOfView = _end;
    }


    //------------Enables-------------

    public void EnableMainMenuCamera(ParamList _param)
    {
        // The blend time is set before the priorities change, so this switch eases over 0.8
        // seconds.
        mainCamera.m_DefaultBlend.m_Time = 0.8f;
        startCamera.Priority = 20;
        menuCamera.Priority = 0;
        playerCamera.Priority = 0;
        if (targetCamera != null)
        {
            targetCamera.Priority = 0;
        }
    }

    public void EnableMenuCamera(ParamList _param)
    {
        mainCamera.m_DefaultBlend.m_Time = 0.8f;
        menuCamera.Priority = 20;
        playerCamera.Priority = 0;
        startCamera.Priority = 0;
        if (targetCamera != null)
        {
            targetCamera.Priority = 0;
        }
    }

    public void EnableGameCamera(ParamList _param)
    {
        mainCamera.m_DefaultBlend.m_Time = 0.8f;
        // Resets the player camera's vertical POV axis to 15 on entering play.
        playerPOV.m_VerticalAxis.Value = 15;
        menuCamera.Priority = 0;
        playerCamera.Priority = 20;
        startCamera.Priority = 0;
        if (targetCamera != null)
        {
            targetCamera.Priority = 0;
        }
    }

    public void ToggleTargetCamera(ParamList _param)
    {
        menuCamera.Priority = 0;
        mainCamera.m_DefaultBlend.m_Time = 0.5f;

        // The player and target cameras each flip between 0 and 20, so they trade places only
        // while exactly one of them is at 20; this needs a scene that found a target camera.
        if (playerCamera.Priority == 20)
        {
            playerCamera.Priority = 0;
        }
        else
        {
            playerCamera.Priority = 20;
        }

        if (targetCamera.Priority == 20)
        {
            targetCamera.Priority = 0;
        }
        else
        {
            targetCamera.Priority = 20;
        }
    }

    public void ToggleAimCamera(ParamList _param)
    {

        // The sender's priority decides whether the aim camera takes over; it must be a boxed int.
        int priority = (int)_param["priority"];
        aimCamera.Priority = priority;

        mainCamera.m_DefaultBlend.m_Time = 0.2f;
        // Leaving aim while isTarget is set blends back over 0.8 seconds instead of 0.2.
        if (_param["isTarget"] != null)
        {
            if (priority == 0)
            {
                mainCamera.m_DefaultBlend.m_Time = 0.8f;
            }
        }

    }

    public void EnableShopCamera(ParamList _param)
    {
        // 22 outranks the 20 used by the other cameras, so the shop view wins without lowering
        // them.
        shopCamera.Priority = 22;
    }

    public void DisableShopCamera(ParamList _param)
    {
        // Only the village has a shop camera; elsewhere the cameras stay as they are.
        if (shopCamera != null)
            shopCamera.Priority = 0;
    }
}

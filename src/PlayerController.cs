using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Reads the player's keys each frame: moves through the NavMeshAgent relative to the camera's
/// yaw, sprints, dashes, hits in front, aims, interacts and uses the consumable slots.
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The newest player, so each loaded scene's player takes over.
    /// </summary>
    public static PlayerController Instance;

    public Animator anim;

    /// <summary>
    /// Holds the death particles that PlayerStat plays.
    /// </summary>
    public GameObject vfxDeath;

    /// <summary>
    /// Set by PlayerSpell while a cast turns the player; no key is read meanwhile.
    /// </summary>
    public bool blockInputs;
    public bool aimActiv;

    [SerializeField] private float speed = 5f;
    [SerializeField] private float sprintSpeed = 8f;
    [SerializeField] private float rotationSpeed = 720f;

    [SerializeField] private float dashSpeed = 20f;
    [SerializeField] private float dashDuration = 0.2f;

    [SerializeField] private float attackReach = 2f;

    [SerializeField] private float normalFOV = 60f;
    [SerializeField] private float sprintFOV = 70f;
    [SerializeField] private float fovDuration = 0.5f;

    private NavMeshAgent agent;
    private Interactable interactable;
    private bool sprinting;
    private float dashTimer;

    /// <summary>
    /// Menus and dialogues leave the InGame state, which stops every key read here and in
    /// PlayerSpell.
    /// </summary>
    public bool paused => GameManager.GetCurrentState() != GameManager.States.InGame;

    private void Awake()
    {
        Instance = this;
        anim = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
    }

    private void Update()
    {
        if (paused || blockInputs)
        {
            anim.SetBool("Walk", false);
            return;
        }

        Move();

        // While aiming, the attack key casts the fireball in PlayerSpell instead.
        if (Inputs.GetKeyDown(ActionKey.Attack) && !aimActiv)
            Attack();

        if (Inputs.GetKey(ActionKey.Aim) && !aimActiv)
        {
            aimActiv = true;
            EventManager.TriggerEvent("OnCameraChangeAim", new ParamList { { "priority", 20 } });
        }
        else if (!Inputs.GetKey(ActionKey.Aim) && aimActiv)
        {
            DeactiveAim();
        }

        // An interactable that switched itself off (the cart) cannot be used again.
        if (Inputs.GetKeyDown(ActionKey.Interact) && interactable != null && interactable.isActiveAndEnabled)
            StartCoroutine(interactable.OnTrigger());

        if (Inputs.GetKeyDown(ActionKey.ConsumableHealth))
            PlayerStat.Instance.UseConsumableHealth();
        if (Inputs.GetKeyDown(ActionKey.ConsumableMana))
            PlayerStat.Instance.UseConsumableMana();
    }

    private void Move()
    {
        Vector3 input = Vector3.zero;
        if (Inputs.GetKey(ActionKey.MoveForward)) input.z += 1;
        if (Inputs.GetKey(ActionKey.MoveBackward)) input.z -= 1;
        if (Inputs.GetKey(ActionKey.MoveRight)) input.x += 1;
        if (Inputs.GetKey(ActionKey.MoveLeft)) input.x -= 1;

        // The FOV widens on press and comes back on release; both values are boxed floats.
        bool sprint = Inputs.GetKey(ActionKey.Sprint);
        if (sprint != sprinting)
        {
            sprinting = sprint;
            EventManager.TriggerEvent("OnPlayerTransiFOV", new ParamList { { "FOV", sprint ? sprintFOV : normalFOV }, { "Duration", fovDuration } });
        }

        if (Inputs.GetKeyDown(ActionKey.Dash) && dashTimer <= 0)
        {
            dashTimer = dashDuration;
            anim.SetTrigger("Dash");
        }

        // A dash pushes along the facing and replaces the walk while it lasts.
        if (dashTimer > 0)
        {
            dashTimer -= Time.deltaTime;
            agent.Move(transform.forward * dashSpeed * Time.deltaTime);
            return;
        }

        anim.SetBool("Walk", input != Vector3.zero);
        if (input == Vector3.zero)
            return;

        // Only the camera's yaw counts, so looking up or down does not slow the player.
        Vector3 direction = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0) * input.normalized;
        RotateOrientation(direction);
        agent.Move(direction * (sprint ? sprintSpeed : speed) * Time.deltaTime);
    }

    /// <summary>
    /// Hits every IDamageable within reach in front of the player once, and starts the grass cut
    /// where a grass cutter is present.
    /// </summary>
    private void Attack()
    {
        anim.SetTrigger("Attack");

        HashSet<IDamageable> hits = new HashSet<IDamageable>();
        foreach (Collider col in Physics.OverlapSphere(transform.position, attackReach, ~0))
        {
            IDamageable target = col.GetComponentInParent<IDamageable>();
            if (target != null && Vector3.Dot(transform.forward, col.transform.position - transform.position) > 0 && hits.Add(target))
                target.applyDamage(PlayerStat.Instance.damage);
        }

        GrassCutTriggerTest grassCut = FindObjectOfType<GrassCutTriggerTest>();
        if (grassCut != null)
            grassCut.StartCoroutine(grassCut.StartCutting());
    }

    /// <summary>
    /// Turns toward _direction by at most rotationSpeed degrees a second; true once facing it.
    /// </summary>
    public bool RotateOrientation(Vector3 _direction)
    {
        _direction.y = 0;
        float angle = Vector3.SignedAngle(transform.forward, _direction, Vector3.up);

        if (Mathf.Abs(angle) > rotationSpeed * Time.deltaTime)
        {
            transform.Rotate(0, rotationSpeed * Time.deltaTime * Mathf.Sign(angle), 0);
            return false;
        }

        transform.forward = _direction;
        return true;
    }

    public void DeactiveAim()
    {
        aimActiv = false;
        EventManager.TriggerEvent("OnCameraChangeAim", new ParamList { { "priority", 0 } });
    }

    private void OnTriggerEnter(Collider other)
    {
        Interactable found = other.GetComponent<Interactable>();
        if (found != null)
            interactable = found;
    }

    private void OnTriggerExit(Collider other)
    {
        if (interactable != null && other.GetComponent<Interactable>() == interactable)
            interactable = null;
    }
}

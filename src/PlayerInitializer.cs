/*
 * Places the player at scene start. PlayerInitializer reads which teleporter GameManager recorded,
 * finds the matching teleporter object by name, warps the NavMeshAgent there and copies its
 * rotation. PlayerData is a serializable pair of position and rotation.
 */
using UnityEngine;
using UnityEngine.AI;

[System.Serializable]
public class PlayerData {
    public Vector3 position;
    public Quaternion rotation;

    public PlayerData() 
    {
        this.position = new Vector3();
        this.rotation = new Quaternion();
    }

    /// <summary>
    /// Rotation components are taken in Quaternion's x, y, z, w order.
    /// </summary>
    public PlayerData(float x, float y, float z, float rotX, float rotY, float rotZ, float rotW) 
    {
        position = new Vector3(x, y, z);
        rotation = new Quaternion(rotX, rotY, rotZ, rotW);
    }
}

public class PlayerInitializer : MonoBehaviour {

    private NavMeshAgent agent;
    private Transform teleporter;

    void Start() {

        agent = GetComponent<NavMeshAgent>();
        // Default spawn, kept for any teleporter name the switch does not list.
        teleporter = GameObject.Find("TeleporterTuto").transform;
        switch (GameManager.Instance.GetTeleporter()) {
            case "Tuto":
                this.teleporter = GameObject.Find("TeleporterTuto").transform;
                // The tutorial spawn also completes the main quest whose ID is mainQuestID with
                // "8" appended as text.
                QuestManager.Instance.CompleteQuest(QuestManager.mainQuestID + "8", true);
                break;
            case "E1":
                this.teleporter = GameObject.Find("TeleporterE1").transform;
                break;
            case "E2":
                this.teleporter = GameObject.Find("TeleporterE2").transform;
                break;
            case "E3":
                this.teleporter = GameObject.Find("TeleporterE3").transform;
                break;
            case "Crabiboss":
                this.teleporter = GameObject.Find("TeleporterCrabiboss").transform;
                break;
            case "KingSlime":
                this.teleporter = GameObject.Find("TeleporterKingSlime").transform;
                break;
            case "Death":
                this.teleporter = GameObject.Find("TeleporterDeath").transform;
                break;
            default:
                break;
        }

        // Warp moves the agent and its navigation position together, which a plain transform
        // change would not.
        agent.Warp(teleporter.position);

        this.transform.rotation = teleporter.rotation;
    }
}

/*
 * Hands out NavMesh agents that chase a target transform. The first instance to wake becomes the
 * shared mainAgent and waits at a fixed parking point. GetAgent lends out that agent once, and
 * after that clones this agent and its target for each further caller. DestroyAgent sends the main
 * agent back to parking and frees it, while clones are destroyed together with their targets.
 * While canFollow is true, Update resets the destination to the target's position every frame.
 */
using UnityEngine;

public class RocketAgentScript : MonoBehaviour
{
    public bool canFollow;
    public Transform target;
    public UnityEngine.NavMeshAgent thisNavMeshAgent;

    public static RocketAgentScript mainAgent;
    private bool mainAgentIsOccupied;

    void Awake()
    {
        if (mainAgent == null)
        {
            mainAgent = this;
            mainAgent.transform.position = new Vector3(-1.63f, 11, -1.18f);
        }
    }

    void Start()
    {
        if (target != null && canFollow == true)
            thisNavMeshAgent.SetDestination(target.position);
    }

    public RocketAgentScript GetAgent()
    {
        if (mainAgentIsOccupied == false)
        {
            mainAgentIsOccupied = true;
            return mainAgent;
        }
        else
        {
            return GetNewAgent();
        }
    }

    public RocketAgentScript GetNewAgent()
    {
        // Both the agent and its target are copied, then placed under their parents with
        // mainAgent's local pose.
        GameObject newAgentOb = Instantiate(gameObject, transform.position, transform.rotation);
        GameObject targetOb = Instantiate(target.gameObject, target.transform.position, target.transform.rotation);

        newAgentOb.transform.SetParent( mainAgent.transform.parent);
        newAgentOb.transform.localPosition = mainAgent.transform.localPosition;
        newAgentOb.transform.localRotation = mainAgent.transform.localRotation;

        targetOb.transform.SetParent(target.parent);
        targetOb.transform.localPosition = mainAgent.target.transform.localPosition;
        targetOb.transform.localRotation = mainAgent.target.transform.localRotation;

        RocketAgentScript agentScript = newAgentOb.GetComponent<RocketAgentScript>();
        agentScript.target = targetOb.transform;
        // The clone starts with following off and its path cleared, so it stays still until the
        // caller sets canFollow.
        agentScript.canFollow = false;
        agentScript.thisNavMeshAgent.ResetPath();
        return agentScript;
    }

    public void DestroyAgent()
    {
        if (this == mainAgent)
        {
            canFollow = false;
            mainAgentIsOccupied = false;
            // The main agent is never destroyed; it goes back to the parking point and can be
            // handed out again.
            mainAgent.transform.position = new Vector3(-1.63f, 11, -1.18f);
        }
        else
        {
            if (target != null)
                Destroy(target.gameObject);

            Destroy(gameObject);
        }
    }

    public UnityEngine.NavMeshPath GetPath(Vector3 s, Vector3 e)
    {
        var path = new UnityEngine.NavMeshPath();

        // The path is returned even when the calculation fails, so callers need to check its
        // status.
        if (UnityEngine.NavMesh.CalculatePath(s, e, UnityEngine.NavMesh.AllAreas, path))
        {
            MyDebug.LogError("Succes");
        }
        else
            MyDebug.LogError("Error");

        return path;
    }

    void Update()
    {
        if (target != null && canFollow == true)
            thisNavMeshAgent.SetDestination(target.position);
    }
}

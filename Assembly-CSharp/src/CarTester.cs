/*
 * Walks a NavMeshAgent through waypoints in order, then stops it and sets the Animator bool "P".
 * Start copies the target positions once, so later Transform moves are not followed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

public class CarTester : MonoBehaviour
{
    public Transform[] targets;
    NavMeshAgent agent;

    public Vector3[] targetPoints;
    Animator animator;
    /// <summary>
    /// Starts at -1 so the first GotoNextPoint call selects index 0.
    /// </summary>
    int currPoint = -1;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        targetPoints = new Vector3[targets.Length];
        for (int i = 0; i < targets.Length; i++) {
            targetPoints[i] = targets[i].position;
        }
        GotoNextPoint();
    }

    bool GotoNextPoint() {
        currPoint ++;
        if (currPoint < targetPoints.Length)
        {
            agent.destination = targetPoints[currPoint];
            return true;
        }
        return false;
    }
    // Update is called once per frame
    void Update()
    {
        // GotoNextPoint runs only after arrival because of short-circuiting; with three targets,
        // the third arrival pushes currPoint to 3, the call fails and the agent stops.
        if (!agent.pathPending && agent.remainingDistance < 0.1f && !GotoNextPoint()) {
            agent.isStopped = true;
            animator.SetBool("P", true);
        }
    }
}

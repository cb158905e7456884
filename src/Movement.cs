/*
 * Moves the object around a looping list of local path points, waiting at each one for its
 * waitTime. Update runs whichever state delegate is current. WaitState accumulates the delay, then
 * sets the view rotation, advances the index with wraparound, faces the sprite toward the next
 * point and starts moving. MoveState steps toward the target until it is within maxGap, then
 * returns to waiting. Setting Speed also writes the animator's Speed float.
 */
using UnityEngine;
using System;

public class Movement : MonoBehaviour 
{
    [Serializable]
    private struct PathPoint
    {
        public Vector3 point;
        public float waitTime;
        public Vector3 rotation;
    }
    
    [SerializeField]
    private PathPoint[] pathPoints;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private SpriteRenderer view;
    [Header("Settings")]
    [SerializeField]
    private bool flipped;
    [SerializeField]
    private float movementSpeed;

    private int currentPathIndex;
    private float currentDelay;
    private UpdateState currentState;
    private float speed;
    /// <summary>
    /// Arrival tolerance in local units for MoveState.
    /// </summary>
    private readonly float maxGap = 0.01f;
    
    public float Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
            if (animator != null)
            {
                animator.SetFloat("Speed", speed);
            }
        }
    }
    
    private delegate void UpdateState();

	private void Start() 
    {
        // Starts at point 0 and waits there first, so pathPoints must be non-empty.
        transform.localPosition = pathPoints[0].point;
        currentState = WaitState;
	}

    private void Update()
    {
        currentState.Invoke();
    }

    private void WaitState()
    {
        currentDelay += Time.deltaTime;
        if (currentDelay > pathPoints[currentPathIndex].waitTime)
        {
            currentDelay = 0;
            currentState = MoveState;

            // The rotation applied belongs to the point being left, because it is read before the
            // index advances.
            view.transform.localRotation = Quaternion.Euler(pathPoints[currentPathIndex].rotation);
            currentPathIndex++;
            if (currentPathIndex >= pathPoints.Length)
            {
                currentPathIndex = 0;
            }
            // With flipped false, flipX is set when the target lies to the left. For example,
            // moving from x=2 to x=0 gives 0-2<0, so flipX is true; flipped inverts this.
            if (flipped == false)
            {
                view.flipX = pathPoints[currentPathIndex].point.x - transform.localPosition.x < 0;
            }
            else
            {
                view.flipX = pathPoints[currentPathIndex].point.x - transform.localPosition.x >= 0;
            }
            Speed = movementSpeed;
        }
    }

    private void MoveState()
    {
        if (Vector3.Distance(transform.localPosition, pathPoints[currentPathIndex].point) <= maxGap)
        {
            currentState = WaitState;
            Speed = 0;
        }
        else
        {
            // Speed is in local units per second, scaled by frame time.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, pathPoints[currentPathIndex].point, Time.deltaTime * speed);
        }
    }
}

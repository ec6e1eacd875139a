/*
 * Chase camera that holds a distance of 5 from toFollow along its current offset. It sets its
 * height from the ball's height and the ground beneath the camera, and turns to look just above
 * the target. Work runs from either Update or FixedUpdate, depending on fixedUpdate, with a blend
 * factor of five times the step time.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{

    public Transform toFollow;
    float distance = 5.0f;
    float height = 3.0f;
    public Ball player;
    public bool follow;
    public bool fixedUpdate = true;


    // Use this for initialization
    void Start()
    {
    }

    public void UpdateTransform(float lerp)
    {
        if (!toFollow)
        {
            return;
        }
        Vector3 sourcePos;

        Vector3 dir = transform.position - toFollow.transform.position;

        sourcePos = toFollow.transform.position + dir.normalized * distance;
        RaycastHit info;
        if (Physics.Raycast(transform.position, -Vector3.up,out info))
        {
            // Adds player.height plus 3 minus the camera's own ground distance. For example, 1.1 +
            // 3 − 2 raises the target by 2.1.
            sourcePos += new Vector3(0, player.height + height - info.distance, 0);
        }

        if (follow)
        {
            transform.position = Vector3.Lerp(transform.position, sourcePos, lerp);
        }
        Quaternion newrot = transform.rotation;
        // Aims from the camera toward a point 2 units above the target.
        newrot.SetLookRotation(-dir + Vector3.up * 2, Vector3.up);
        transform.rotation = Quaternion.Slerp(transform.rotation, newrot, lerp);
        
    }

    void Update()
    {
        if (!fixedUpdate)
        {
            // Unscaled time keeps the camera moving when timeScale changes. A 0.02 step gives a
            // blend of 0.1.
            UpdateTransform(Time.unscaledDeltaTime * 5);
        }
    }

    void FixedUpdate()
    {
        if (fixedUpdate)
        {
            UpdateTransform(Time.fixedDeltaTime * 5);
        }
    }
}

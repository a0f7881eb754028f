using UnityEngine;

/// <summary>
/// While enabled, moves its transform to and fro along an offset, once each way per period.
/// </summary>
public class PingPongMover : MonoBehaviour
{
    public Vector3 offset;
    public float period = 1f;
    private Vector3 start;

    void Start()
    {
        start = transform.localPosition;
    }

    void Update()
    {
        float t = Time.time / period % 2f;
        transform.localPosition = start + offset * (t > 1f ? 2f - t : t);
    }
}

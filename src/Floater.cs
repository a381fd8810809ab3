using UnityEngine;

/// <summary>
/// Bobs the object vertically around its starting position, and can spin it about the world Y axis.
/// </summary>
public class Floater : MonoBehaviour
{

    public float degreesPerSecond = 15.0f;
    public float amplitude = 0.5f;
    public float frequency = 1f;
    public bool spin = false;

    // Position Storage Variables
    Vector3 posOffset = new Vector3();
    Vector3 tempPos = new Vector3();

    // Use this for initialization
    void Start()
    {
        // Store the starting position & rotation of the object
        posOffset = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Spin object around Y-Axis
        if (spin)
            transform.Rotate(new Vector3(0f, Time.deltaTime * degreesPerSecond, 0f), Space.World);

        // Float up/down with a Sin()
        tempPos = posOffset;
        // The period is 2/frequency seconds. At frequency 1, a full bob takes 2 s, with peaks at
        // ±amplitude.
        tempPos.y += Mathf.Sin(Time.fixedTime * Mathf.PI * frequency) * amplitude;

        // Position is set absolutely each frame, so any other movement of this object is
        // overwritten.
        transform.position = tempPos;
    }
}

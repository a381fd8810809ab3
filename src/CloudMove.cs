using UnityEngine;

public class CloudMove : MonoBehaviour
{
    /// <summary>
    /// speedMin defaults to a value higher than speedMax. Random.Range(float, float) still returns
    /// a value between the two.
    /// </summary>
    public float speedMax = 1.0f;
    public float speedMin = 5.0f;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // A new random speed each frame makes the drift jitter rather than hold a steady rate.
        transform.Translate(Vector3.right * Time.deltaTime * Random.Range(speedMin, speedMax));
    }
}

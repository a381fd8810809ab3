/*
 * Sets vSyncCount to 2 at start, so frames present every second vertical blank.
 */
using UnityEngine;

public class vsync : MonoBehaviour
{
    void Start()
    {
        QualitySettings.vSyncCount = 2;
    }

}

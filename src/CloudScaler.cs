/*
 * Applies scale to local X and Y once at Start, leaving Z at one.
 */
using UnityEngine;

public class CloudScaler : MonoBehaviour
{
    public float scale;
    private void Start()
    {
        transform.localScale = new Vector3(scale, scale, 1);
    }
}

/*
 * Caches Camera.main and the serialized cameras that are active and enabled, once in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Cameras : MonoBehaviour
{
    public List<Camera> ActiveCameras { get; private set; }
    public Camera MainCamera { get; private set; }
    [SerializeField]
    private List<Camera> cameras;

	private void Awake ()
    {
        MainCamera = Camera.main;
        // activeSelf reads only this object's own flag, not its parents'.
        ActiveCameras = cameras.Where(c => c.gameObject.activeSelf && c.enabled).ToList();
	}
}

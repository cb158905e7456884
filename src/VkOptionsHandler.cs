/*
 * Survives scene loads and calls the hosting page's Invite function on button press.
 */
using UnityEngine;

public class VkOptionsHandler : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void OnVkButton()
    {
        Application.ExternalCall("Invite");
    }
}

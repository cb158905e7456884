/*
 * Hides the child named Button on wake and calls the hosting page's Invite function.
 */
using UnityEngine;

public class VkApiHandler: MonoBehaviour
{
    void Awake()
    {
        transform.Find("Button").gameObject.SetActive(false);
    }

    public void OnVkButton()
    {
        Application.ExternalCall("Invite");
    }
}

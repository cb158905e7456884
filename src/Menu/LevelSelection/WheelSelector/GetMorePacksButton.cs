/*
 * On pointer release, opens the popup offering the selector's next pack at its remaining time,
 * sends an analytics event, plays a click sound and raises ButtonClick. The other pointer handlers
 * are empty.
 */
using Core.Utils.UI;
using MultisceneManagers.Ads;
using MultisceneManagers.IAP;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Menu.LevelSelection.WheelSelector
{ 
public class GetMorePacksButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private readonly string buttonEventName = "click_more_packs";
    private int nextPackNumber;
    
    /// <summary>
    /// Set from outside and read only by OnPointerUp.
    /// </summary>
    public bool IsInteractable { private get; set; }
    public event System.Action ButtonClick = () => { };

    public void OnPointerDown(PointerEventData eventData) { }

    public void OnPointerEnter(PointerEventData eventData) { }

    public void OnPointerExit(PointerEventData eventData) { }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Nothing happens when IsInteractable is false, when a tutorial pointer is active on
        // another object, or when the selector reports next pack number 0.
        if (!IsInteractable 
            || (PointerMaker.CurrentActivePointer != null && PointerMaker.CurrentActivePointer.gameObject != this.gameObject 
            || MenuController.Instance.Selector.NextPackNumber == 0))
        {
            return;
        }

        MenuController.Instance.PopupWindow.ShowWindow(MenuController.Instance.Selector.NextPackNumber, MenuController.Instance.Selector.TimeRemaining);
        
        AnalyticsManager.Instance.SendEvent(buttonEventName);
        SoundManager.Instance.PlaySound(SoundManager.Instance.AnyLevelNumberButton);
        ButtonClick.Invoke();
    }
} 
}

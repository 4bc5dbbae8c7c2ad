/*
 * Shows one notification with an optional icon and text, and tells its DialogueUIManager when
 * removed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NotificationElement : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI notification;
    public DialogueUIManager manager; 
    public void InitNotification(Sprite iconSprite, string text, DialogueUIManager thisManager)
    {
        manager = thisManager;
        if(iconSprite == null)
            icon.gameObject.SetActive(false);
        else
            icon.sprite = iconSprite;
        notification.text = text;
    }

    /// <summary>
    /// Decrements the manager's activeNotifications before destroying the object, so
    /// InitNotification must have set manager first.
    /// </summary>
    public void Destroy()
    {
        manager.activeNotifications--;
        Destroy(gameObject);
    }

      
}

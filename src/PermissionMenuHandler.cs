/*
 * Holds one pending action for a confirmation dialog whose panel is the first child. OnGranted
 * replaces any earlier action, and OnPermissionGiven hides the panel before invoking the action.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class PermissionMenuHandler : MonoBehaviour
{
    [SerializeField]
    public TextMeshProUGUI label;
    private UnityAction call;

    public void SetContent(string text)
    {
        label.text = text;
    }
    public void Open()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void OnGranted(UnityAction call)
    {
        this.call = call;
    }

    public void OnPermissionGiven()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        call.Invoke();
    }
}

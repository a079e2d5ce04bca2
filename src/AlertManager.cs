using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a message on the alert panel; the panel's button closes it.
/// </summary>
public class AlertManager : MonoBehaviour
{
    public static AlertManager _instance;

    public GameObject alertPanel;
    public Text alertText;

    void Awake()
    {
        _instance = this;
    }

    public void ShowError(string message)
    {
        alertText.text = message;
        alertPanel.SetActive(true);
    }
}

/*
 * Switches between login sub-panels by name, each one a UIPanel found on one of the assigned
 * objects. ShowPanel activates a panel and calls its enter hook, skipping the panel that is
 * already current. HidePanel calls the exit hook only for an active panel and clears the current
 * name.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;


public class UILoginScren : MonoBehaviour {

    Dictionary<string, UIPanel> dPanel = new Dictionary<string, UIPanel>();

    public GameObject[] subPanels;

    private string currentPanelName = string.Empty;
    private string previousPanelName = string.Empty;

    public InputField userName;
    public InputField email;
    public InputField password;
    public InputField conPassword;

    public InputField emailLogIn;
    public InputField passwordLogIn;

    public Button logInButton;
    public Button signUpButton;

    bool loginButtonsHolderPanel;


    void Start()
    {
        InitializeAllPanels();
    }


    public void InitializeAllPanels()
    {
        foreach (GameObject panel in subPanels)
        {
            // Panel names must be unique, because a duplicate name makes Add throw.
            dPanel.Add(panel.name, panel.GetComponent<UIPanel>());
        }
    }


    public void ShowPanel(string panelName)
    {
        if (panelName.Equals(currentPanelName))
        {
            return;
        }
        currentPanelName = panelName;
        dPanel[currentPanelName].gameObject.SetActive(true);
        dPanel[currentPanelName].GetComponent<UIPanel>().OnPanelEnter();
    }

    public void HidePanel(string panelName)
    {
        // This method itself leaves the panel's active state unchanged.
        if (dPanel[panelName].gameObject.activeSelf)
        {
            dPanel[panelName].GetComponent<UIPanel>().OnPanelExit();
            currentPanelName = string.Empty;
        }
    }

}

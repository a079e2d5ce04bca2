/*
 * Controls the table's action buttons and its named popups, and other code reaches it through a
 * static instance set in Awake. Start indexes the popup objects by their GameObject names so that
 * ShowPopUp and HidePopUp can toggle them by string. SetButtonActive is where a button gets
 * enabled or dimmed, with its visuals chosen by the button's object name, and the other button
 * methods call it. Showing or hiding cards is sent as an RPC to every client through the server.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class GameplayUI : MonoBehaviour {

    public static GameplayUI instance;

    public List<GameObject> popUpScreenList;
    public Dictionary<string,GameObject> dPopUpScreens;

    public Button CheckButton;
    public Button CallButton;
    public Button FoldButton;
    public Button RaiseButton;
    public Button callAnyButton;

    public GameObject checkButtonLight;
    public GameObject callButtonLight;
    public GameObject foldButtonLight;
    public GameObject callAnyButtonLight;

    public GameObject checkFlushLight;
    public GameObject callFlushLight;
    public GameObject foldFlushLight;

    public GameObject RaiseAmountButton;
    public Text raiseAmountText;
    public Text raiseAmountSliderText;
    public Text raiseButtonCommandText;
    public Slider RaiseAmountSlider;

    void Awake()
    {
        instance = this;
    }

	void Start () {
        dPopUpScreens = new Dictionary<string, GameObject>();
        foreach(GameObject obj in popUpScreenList)
        {
            // Dictionary.Add throws on a duplicate name, so every popup object needs a distinct
            // name; an unknown name later throws in ShowPopUp or HidePopUp.
            dPopUpScreens.Add(obj.name, obj);
        }

        RaiseAmountSlider.gameObject.SetActive(false);
	}

    public void ShowPopUp(string popUpScreenName)
    {
        Debug.LogError(popUpScreenName);
        dPopUpScreens[popUpScreenName].SetActive(true);
    }

    public void HidePopUp(string popUpScreenName)
    {
        dPopUpScreens[popUpScreenName].SetActive(false);
    }

    public void HideMyCards()
    {
        GameStateManager.instance.GetComponent<PhotonView>().RPC("ShowOrHide", PhotonTargets.AllViaServer, false);
    }

    public void ShowMyCards()
    {
        GameStateManager.instance.GetComponent<PhotonView>().RPC("ShowOrHide", PhotonTargets.AllViaServer, true);
    }

    public void DeactivateAllActionButtons()
    {
        SetButtonActive(CheckButton, false);
        SetButtonActive(CallButton, false);
        SetButtonActive(RaiseButton, false);
        SetButtonActive(FoldButton, false);
    }

    /// <summary>
    /// Prepares the buttons for the player whose turn it is: Check, Fold and Raise are turned on
    /// and Call is turned off, each only if it is not already in that state.
    /// </summary>
    public void ResetAllActionButtonForActiveUser()
    {
        if(!CheckButton.enabled)
        {
            SetButtonActive(CheckButton, true);
        }

        if(CallButton.enabled)
        {
            SetButtonActive(CallButton, false);
        }

        if(!FoldButton.enabled)
        {
            SetButtonActive(FoldButton, true);
        }

        if(!RaiseButton.enabled)
        {
            SetButtonActive(RaiseButton, true);
        }
    }

    public void SetButtonActive(Button button, bool active)
    {
        Color tempActive = new Color(1, 1, 1, 1);
        Color tempDeactive = new Color(1, 1, 1, 0.5f);
        Color tempZero = new Color(1, 1, 1, 0);

        // Every button passed in needs a child named Command with a Text component, or this lookup
        // throws.
        Text buttonCommandText = button.transform.Find("Command").GetComponent<Text>();
        Image buttonBackgroundImage = button.GetComponent<Image>();

        // This switches the Button component itself, which is separate from the interactable flag
        // set by SetActionButtonInteactive.
        button.enabled = active;
        // Buttons with any other name only get the enabled change. Inactive Check and Fold are
        // dimmed to half alpha, Call is hidden outright, and Raise is dimmed, its amount text is
        // cleared and its amount button is hidden.
        switch (button.name)
        {
            case "Check_Button":
            case "Fold_Button":
                    buttonBackgroundImage.color = (!active) ? tempDeactive : tempActive;
                    buttonCommandText.color = (!active) ? tempDeactive : tempActive;
                break;

            case "Call_Button":
                    button.gameObject.SetActive((!active)?false:true);
                    buttonCommandText.color = (!active) ? tempZero : tempActive;
                break;

            case "Raise_Button":
                raiseButtonCommandText.color = (!active) ? tempDeactive : tempActive;
                raiseAmountText.text = string.Empty;
                buttonBackgroundImage.color = (!active) ? tempDeactive : tempActive;
                RaiseAmountButton.gameObject.SetActive(active);
                break;
        }
    }

    public void SetActionButtonInteactive(bool active)
    {
        CheckButton.GetComponent<Button>().interactable = active;
        CallButton.GetComponent<Button>().interactable = active;
        RaiseButton.GetComponent<Button>().interactable = active;
        FoldButton.GetComponent<Button>().interactable = active;
    }
}

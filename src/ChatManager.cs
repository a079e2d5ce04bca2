/*
 * Runs the table chat panel. A toggle slides the panel between two heights, and every message
 * travels as a buffered Photon RPC to all clients, so players who join later also receive earlier
 * messages. GetMessage appends each line as rich text and counts unread messages while the panel
 * sits at its lower position. For winner messages it also builds a row of card images from
 * "suit/value" pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ChatManager : Photon.MonoBehaviour
{
    public static ChatManager _intance;

    public InputField InputFieldChat;
    public Text txtMessageContent;
    public Text messageCounterText;
    public GameObject chatCards;

    [HideInInspector]
    public PhotonView photonView;
    PlayerAccountManager playerAccountManager;
    public int msgCounter;


    RectTransform txtMessageRect;

    RectTransform chatPanel;
    /// <summary>
    /// Read and flipped by ShowHideChatWindow. Awake's call with the initial true moves the panel
    /// to y = -218, the position where unread messages are counted.
    /// </summary>
    public bool hide = true;
    
    void Awake()
    {
        _intance = this;
        photonView = GetComponent<PhotonView>();
        txtMessageRect = txtMessageContent.GetComponent<RectTransform>();
        txtMessageContent.text = string.Empty;
        chatPanel = InputFieldChat.transform.parent.GetComponent<RectTransform>();
        ShowHideChatWindow();
    }

    public void ShowHideChatWindow()
    {
        messageCounterText.transform.parent.gameObject.SetActive(false);
        // Any toggle clears the unread counter and hides its badge.
        msgCounter = 0;
        if (hide)
        {            
            hide = false;
            // The coroutine is started by name, so this StopCoroutine can halt a slide already in
            // progress.
            StopCoroutine("AnimateWindow");
            StartCoroutine("AnimateWindow", new Vector2(chatPanel.anchoredPosition.x, -218));
        }
        else
        {            
            hide = true;
            StopCoroutine("AnimateWindow");
            StartCoroutine("AnimateWindow", new Vector2(chatPanel.anchoredPosition.x, -49));

        }
    }

    IEnumerator AnimateWindow(Vector2 targetPosition)
    {
        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            // Moves up to 15 units every 0.01 s until the distance is about zero, so sliding from
            // -49 to -218 covers 169 units in 12 steps.
            chatPanel.anchoredPosition = Vector2.MoveTowards(chatPanel.anchoredPosition, targetPosition, 15);
            if(Mathf.Approximately(Vector2.Distance(chatPanel.anchoredPosition, targetPosition), 0))
            {
                break;
            }
        }
    }

    public void Send()
    {
        if (PlayerInfo.instance == null || PlayerInfo.instance.thisPlayer == null)
            return;

        // Whitespace-only input is ignored; the trimmed text goes out with no card data.
        if (InputFieldChat.text.Trim().Length != 0)
        {
            if (playerAccountManager == null)
                playerAccountManager = PlayerInfo.instance.thisPlayer.GetComponent<PlayerAccountManager>();

            SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
            photonView.RPC("GetMessage", PhotonTargets.AllBuffered, playerAccountManager.playerName, InputFieldChat.text.Trim(), false, "");
            InputFieldChat.text = string.Empty;
        }
    }

    public void SendWinner(string playerName, string message, string data)
    {
        if (PlayerInfo.instance == null || PlayerInfo.instance.thisPlayer == null)
            return;
        {
            // playerName is shown as the message header, and data carries the winner's cards.
            photonView.RPC("GetMessage", PhotonTargets.AllBuffered, playerName, message, true, data);
        }
    }

    public void TakeDown(string header, string message)
    {
        photonView.RPC("GetMessage", PhotonTargets.AllBuffered, header, message, false, "");
    }

    public void SendTempWinner(string playerName, string message)
    {
        if (PlayerInfo.instance == null || PlayerInfo.instance.thisPlayer == null)
            return;

        {
            photonView.RPC("GetMessage", PhotonTargets.AllBuffered, playerName, message, false,"");
        }
    }

    [PunRPC]
    void GetMessage(string playerName, string message, bool withImage, string data = "")
    {
        // A message counts as unread only while the panel rests at the -218 position.
        if(Mathf.Approximately(chatPanel.anchoredPosition.y, -218))
        {
            msgCounter++;
            messageCounterText.text = msgCounter.ToString();
            messageCounterText.transform.parent.gameObject.SetActive(true);
        }
        // Winner lines add blank lines to leave room for the card row placed below them.
        txtMessageContent.text += "\n" + string.Format("<color=YELLOW>{0}</color>: {1}.", playerName, message) + ((withImage) ? "\n\n" : string.Empty);
        if (withImage)
        {
            string[] arSplit = data.Split(","[0]);
            ChatCardManager card = Instantiate(chatCards).GetComponent<ChatCardManager>();
            card.transform.SetParent(txtMessageContent.transform);
            card.transform.localScale = Vector3.one;
            RectTransform cardRect = card.GetComponent<RectTransform>();
            // Places the card row under the current text, using the text's preferred height offset
            // by 1.8 card heights.
            cardRect.anchoredPosition = new Vector2(0, -LayoutUtility.GetPreferredHeight(txtMessageRect) + LayoutUtility.GetPreferredHeight(card.allChatCard[0].GetComponent<RectTransform>()) * 1.8f);
            for (int i = 0; i < arSplit.Length; i++)
            {
                // Each "suit/value" pair is parsed as two integers and cast to Utils.SUIT and
                // Utils.VALUE; an empty data string would fail in int.Parse.
                card.SetChatCard(i, (Utils.SUIT)int.Parse(arSplit[i].Split("/"[0])[0]), (Utils.VALUE)int.Parse(arSplit[i].Split("/"[0])[1]));
            }
        }
    }
}

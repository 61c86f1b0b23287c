/*
 * Writes the chat: the game's own notices as they are, and each player's message behind the
 * sender's Steam name from GameManager.playerInfo.
 */
using UnityEngine;
using TMPro;

public class ChatManager : MonoBehaviour
{
    public static ChatManager instance;

    public TMP_Text chatText;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;
    }

    public void SendMessageChat(string _message, ulong _fromWho, bool _isServerMessage)
    {
        if (!_isServerMessage)
        {
            _message = GameManager.instance.playerInfo[_fromWho].GetComponent<NetworkPlayer>().steamName + ": " + _message;
        }

        chatText.text += _message + "\n";
    }

    public void ClearChat()
    {
        chatText.text = "";
    }
}

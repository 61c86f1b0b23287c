/*
 * The data of one player card in the lobby list: the Steam id and name, and whether the player is
 * ready, which readyImage shows.
 */
using UnityEngine;
using TMPro;

public class NetworkPlayer : MonoBehaviour
{
    public ulong steamId;
    public string steamName;
    public bool isReady;

    [Space]
    public GameObject readyImage;
    [SerializeField] TMP_Text playerName;

    void Start()
    {
        playerName.text = steamName;
    }
}

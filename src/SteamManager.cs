/*
 * Fills a profile panel from Steam: without a valid client it loads the NoSteam scene, otherwise
 * it shows the name and SteamID, then awaits the large avatar and turns it into a texture.
 */
using System;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Steamworks;
using Steamworks.Data;

public class SteamManager : MonoBehaviour
{
    public RawImage playerPicture;
    public TMP_Text playerName;
    public TMP_Text playerSteamID;

    async void Start()
    {
        // Check if steam is valid (eg: running)
        if(!SteamClient.IsValid)
        {
            SceneManager.LoadScene("NoSteam");
            return;
        }

        // My name and steamID
        playerName.text = SteamClient.Name;
        playerSteamID.text = SteamClient.SteamId.ToString();

        // My avatar
        Steamworks.Data.Image? image = await SteamFriends.GetLargeAvatarAsync(SteamClient.SteamId);
        if (image != null)
        {
            playerPicture.texture = GetTextureFromImage((Steamworks.Data.Image)image);
        }
    }

    public static Texture2D GetTextureFromImage(Steamworks.Data.Image image)
    {
        Texture2D texture = new Texture2D((int)image.Width, (int)image.Height);

        for (int x = 0; x < image.Width; x++)
        {
            for (int y = 0; y < image.Height; y++)
            {
                var p = image.GetPixel(x, y);
                // Rows are mirrored because Texture2D's y counts up from the bottom, so with
                // height 64, y 0 lands on row 63. Each byte channel is scaled to 0..1, so 255
                // becomes 1.
                texture.SetPixel(x, (int)image.Height - 1 - y, new UnityEngine.Color(p.r / 255.0f, p.g / 255.0f, p.b / 255.0f, p.a / 255.0f));
            }
        }

        // Apply pushes the SetPixel changes to the GPU copy used for drawing.
        texture.Apply();

        return texture;
    }
}

/*
 * The touch handler branches on this GameObject's name: "show_opt" opens the options window
 * through MenuCamera, and any other name does nothing.
 */
using UnityEngine;
using Syletix.Controllers;
using Syletix.Sound;
using System.Collections.Generic;
public class testRestart : MonoBehaviour
{
    private void xOnTouchBegan(TouchData _touch_data)
    {
        switch (name)
        {
            case "show_opt":
                MenuCamera.showOptWindow();
                break;
            case "reset_game":

                break;
            default:
                break;
        }
    }   

    static Dictionary<string, int> gq;
}

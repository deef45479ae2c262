/*
 * Switches the assigned canvas from screen-space overlay to screen-space camera rendered by the
 * main camera at start; other render modes are left untouched, and without a main camera it only
 * warns.
 */
using UnityEngine;

public class SetCanvasCamera : MonoBehaviour
{
    public Canvas radarCanvas; // 設定するCanvasを指定

    void Start()
    {
        // Canvasのrender modeを確認してScreen Space - Cameraに設定
        if (radarCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // メインカメラを自動的に設定
            if (Camera.main != null)
            {
                radarCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                radarCanvas.worldCamera = Camera.main;
            }
            else
            {
                Debug.LogWarning("No main camera found!");
            }
        }
    }
}

/*
 * Shows an on-screen frame-time readout. Update smooths the per-frame delta and handles the
 * LeftShift+A visibility toggle. OnGUI turns the smoothed value into milliseconds and frames per
 * second, keeps a running average and an optional minimum and maximum, and draws four labels.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {

    float deltaTime = 0.0f;

    private float total = 0;
    private float nbFrame = 0;

    /// <summary>
    /// -1 marks that no sample has been taken yet. The first sample seen while calculeMinMax is on
    /// replaces it, and with calculeMinMax off the min and max labels keep showing -1.
    /// </summary>
    private float fpsmin = -1;
    private float fpsmax = -1;

    public bool calculeMinMax = false;
    private bool display = true;

    void Update() {
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.A)) {
            display = !display;
        }
        // Moves the smoothed value 10% of the way toward this frame's time: from 0.020 with a
        // 0.030 frame it becomes 0.021.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

    }

    void OnGUI() {
        // Nothing is drawn or accumulated while the readout is hidden or while the game is paused
        // with timeScale 0.
        if (display && Time.timeScale != 0) {
            int w = Screen.width, h = Screen.height;

            GUIStyle style = new GUIStyle();
            GUIStyle styleFpsMin = new GUIStyle();
            GUIStyle styleFpsMax = new GUIStyle();

            // Label heights and font sizes use integer division, so a 1080-pixel-high screen gives
            // 21.
            Rect rect = new Rect(0, 0, w, h * 2 / 100);
            Rect rectAverage = new Rect(200, 0, w, h * 2 / 100);
            Rect rectMin = new Rect(0, 30, w, h * 2 / 100);
            Rect rectMax = new Rect(0, 60, w, h * 2 / 100);

            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 2 / 100;
            style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);

            styleFpsMin.alignment = TextAnchor.UpperLeft;
            styleFpsMin.fontSize = h * 2 / 100;
            styleFpsMin.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);

            styleFpsMax.alignment = TextAnchor.UpperLeft;
            styleFpsMax.fontSize = h * 2 / 100;
            styleFpsMax.normal.textColor = new Color(0f, 1.0f, 0.0f, 1.0f);

            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;

            if (calculeMinMax) {
                fpsmin = (fpsmin == -1) ? fps : ((fps < fpsmin) ? fps : fpsmin);

                fpsmax = (fpsmax == -1) ? fps : ((fps > fpsmax) ? fps : fpsmax);

            }

            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

            // The average counts OnGUI calls rather than frames, and Unity can call OnGUI more
            // than once per frame.
            total += fps;
            nbFrame++;

            string textAverage = ((total / nbFrame)) + "";

            string textMin = fpsmin + "";
            string textMax = fpsmax + "";

            GUI.Label(rect, text, style);
            GUI.Label(rectAverage, textAverage, style);
            GUI.Label(rectMin, textMin, styleFpsMin);
            GUI.Label(rectMax, textMax, styleFpsMax);

        }
    }
}

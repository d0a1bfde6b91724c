/*
 * Shows a frames-per-second readout. It samples the frame rate every 0.1 seconds and draws the
 * rounded value on a gray box at the top left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fps : MonoBehaviour
{
	float fps;

	IEnumerator Start()
	{
		GUI.depth = 2;
		while (true)
		{
			// Unscaled time ignores timeScale, e.g. a 0.02 s frame reads 50.
			fps = 1f / Time.unscaledDeltaTime;
			yield return new WaitForSeconds(0.1f);
		}
	}

	void OnGUI()
	{
		Rect rect = new Rect(5, 5, 150, 60);
		string text = string.Format("FPS: {0}", Mathf.Round(fps));
		Texture tex = Texture2D.linearGrayTexture;

		GUI.DrawTexture(rect, tex);
		GUI.color = Color.white;
		GUI.skin.label.fontSize = 32;

		GUI.Label(rect, text);
	}
}

/*
 * A raw image whose texture tiles once every 240 units of rect size and scrolls diagonally each
 * frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


    [Serializable]
    [AddComponentMenu ("UI/TiledImage")]
    public class TiledImage : RawImage {	
	protected override void OnRectTransformDimensionsChange (){	
		base.OnRectTransformDimensionsChange ();
		var size = rectTransform.sizeDelta;
		// E.g. 480 by 240 gives a uv size of 2 by 1.
		uvRect = new Rect (0, 0, size.x / 240, size.y / 240);
	}	
	void Update() {
		uvRect = new Rect(uvRect.x + 0.01f, uvRect.y + 0.01f, uvRect.width, uvRect.height);
	}
}

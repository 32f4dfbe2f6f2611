/*
 * Downloads an image in a coroutine into a DXT1 texture and wraps it as a sprite with a centered
 * pivot at 100 pixels per unit. GetImage returns that sprite once after the download finishes,
 * then null until the next download completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WWWHelper : Singleton<WWWHelper>
{
	private Sprite spriteToUse;
	private bool isDownloaded = false;

	public Sprite GetImage(){
		if (isDownloaded) {
			isDownloaded = false;
			return this.spriteToUse;
		}
		return null;
	}
	public IEnumerator DownloadImage(string url) {
		WWW www = new WWW(url);
		yield return www;
		Texture2D texture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.DXT1, false);
		www.LoadImageIntoTexture(texture);
		Rect rec = new Rect(0,0,  texture.width, texture.height);
		this.spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f,0.5f), 100);

		www.Dispose();
		www = null;
		isDownloaded = true;
	}
}

/*
 * Filters UI raycasts by the alpha of the sprite pixel under the pointer. The screen point becomes
 * a rect-local point measured from the bottom-left corner. It is then mapped to a texel of the
 * sprite's texture rect according to the Image type. The hit is accepted when that texel's alpha
 * exceeds 0.1, and the result is also raised through OnHoverEvent. If the texture cannot be read,
 * the component logs an error, removes itself and rejects the hit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastAlphaMask : MonoBehaviour, ICanvasRaycastFilter {
	public Image image;

	Sprite sprite;
	
	void Reset()
	{
		image = GetComponent<Image>();
	}

	void Start () {
		if(image == null) {
			image = GetComponent<Image>();
		}
	}

	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		sprite = image.sprite;

		RectTransform rt = transform as RectTransform;

		Vector2 local;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, screenPoint, eventCamera, out local);
		// The local point is measured from the pivot; adding pivot times size moves the origin to
		// the bottom-left corner, e.g. width 100, pivot x 0.5, local x -50 becomes 0.
		local = new Vector2(local.x + rt.pivot.x*rt.rect.width, local.y + rt.pivot.y*rt.rect.height);

		// Without a sprite every point counts as a hit.
		if(sprite == null) {
			return true;
		}

		Rect r = sprite.textureRect;
		Rect rect = rt.rect;

		int x = 0, y = 0;
		switch(image.type) {
			case Image.Type.Sliced: 
				Vector4 border = sprite.border;

				// Border regions map one-to-one in pixels from their own edge, and only the middle
				// is stretched.
				if(local.x < border.x) {
					x = Mathf.FloorToInt(r.x + local.x);
				} else if(local.x > rect.width - border.z) {
					x = Mathf.FloorToInt(r.x + r.width - (rect.width - local.x));
				} else {
					// Example: rect width 200, texture width 50, borders 10 and 10, local x 100
					// gives r.x + 10 + (90 / 180) * 30 = r.x + 25.
					x = Mathf.FloorToInt(r.x + border.x + ((local.x - border.x) / (rect.width - border.x - border.z) * (r.width - border.x - border.z)));
				}

				if(local.y < border.y) {
					y = Mathf.FloorToInt(r.y + local.y);
				} else if(local.y > rect.height - border.w) {
					y = Mathf.FloorToInt(r.y + r.height - (rect.height - local.y));
				} else {
					y = Mathf.FloorToInt(r.y + border.y  + ((local.y - border.y) / (rect.height - border.y - border.w) * (r.height - border.y - border.w)));
				}
			break;
			case Image.Type.Simple: 
				// A simple image stretches the whole texture rect over the rect proportionally;
				// for any other Image type x and y stay 0.
				x = Mathf.FloorToInt(r.x + r.width * local.x / rect.width);
				y = Mathf.FloorToInt(r.y + r.height * local.y / rect.height);
			break;
		}

		try {
			// The event is raised only when the pixel read succeeds.
			bool ret = sprite.texture.GetPixel(x,y).a > 0.1f;
			if(OnHoverEvent != null)
				OnHoverEvent(ret);
			return ret;
		} catch(Exception) {
			Debug.LogError("Mask texture not readable, set sprite to Texture Type 'Advanced' and check 'Read/Write Enabled' "+sprite.name, sprite);
			Destroy(this);
			return false;
		}
	}

	public event DropTarget.HoverEvent OnHoverEvent;
}

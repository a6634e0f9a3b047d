/*
 * Animates one float and writes it to named shader properties on the listed materials and on the
 * materials of the listed images. LerpTo sets the start, target and duration and enables the
 * component. Update eases between them through the curve and disables the component at the end.
 * The last value written becomes the start of the next lerp.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MaterialLerper : MonoBehaviour
{
	public List<string> shaderProperty=new List<string>();
	public List<Material> mats=new List<Material>();
	public List<Image> images = new List<Image>();
	public AnimationCurve curve=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
	private float current;
	private float target;
	private float tempCurrent;

	private float maxDuration;
	private float currentDuration;

	public bool createNewInstanceOfMaterial=true;

	void Start ()
	{
		// Each image gets its own copy of its material, so later writes leave other users of the
		// shared material unchanged.
		if (createNewInstanceOfMaterial) {
			for (int i = 0; i < images.Count; i++) {
				if (images [i] != null && images [i].material != null) {
					Material instance = images [i].material;
					images [i].material = Instantiate (instance);
				}
			}
		}
	}

	void Update () {
		if (currentDuration < maxDuration) {
			currentDuration += Time.deltaTime;

			if (currentDuration >= maxDuration) {
				SetColor (target);
				enabled = false;
			} else {
				// With a 2 second duration, after 1 second the curve is read at 0.5, which the
				// default linear curve maps to halfway between start and target.
				SetColor (Mathf.Lerp (current, target, curve.Evaluate (currentDuration / maxDuration)));
			}
		}
	}

	void SetColor(float target){
		for (int i = 0; i < mats.Count; i++) {
			for (var j = 0; j < shaderProperty.Count; j++) {
				if(mats[i].HasProperty(shaderProperty[j])){
					mats[i].SetFloat(shaderProperty[j],target);
					Debug.Log(mats[i].GetFloat(shaderProperty[j]));
				}
			}
		}
		for (int i = 0; i < images.Count; i++) {
			if(images[i]!=null && images[i].material!=null) {
				Material temp = images [i].material;//instance
				for (var j = 0; j < shaderProperty.Count; j++) {
					if(temp.HasProperty(shaderProperty[j])){
						temp.SetFloat(shaderProperty[j],target);
					}
				}
				images [i].material = temp;
			}
		}
		tempCurrent = target;
	}

	float GetColor(){
		return tempCurrent;
	}

	void Reset(){

	}

	public void LerpTo (float target, float duration=1) {
		// A zero or negative duration sets the value at once, ends a running lerp and avoids
		// dividing by zero in Update.
		if (duration <= 0) {
			SetColor (target);
			currentDuration = maxDuration;
			return;
		}
		current = GetColor ();
		this.target = target;
		maxDuration = duration;
		currentDuration = 0;
		enabled = true;
	}
	public void LerpTo (float currentColor, float target, float duration=1) {
		SetColor (currentColor);
		LerpTo (target, duration);
	}
}

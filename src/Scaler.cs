/*
 * Animates transform.localScale between minScale and maxScale along scaleCurve. isScaledUp tells
 * which end the object rests at; it flips only when an animation finishes, and then the component
 * disables itself. ScaleUp and ScaleDown start or retime an animation, and ScaleDown can wait for
 * a delay first. An optional doneCallback runs once when an animation completes.
 */
using UnityEngine;
using System;

public class Scaler : MonoBehaviour
{
	public Vector3 maxScale;
	public Vector3 minScale;

	public Action doneCallback;

	public AnimationCurve scaleCurve;

	bool isScaling;
	public bool isScaledUp;

	float currentScaleTime;
	float maxScaleTime;

	float delay;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// While the delay counts down, no scaling time accumulates.
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			return;
		}

		currentScaleTime += Time.deltaTime;

		if (!isScaledUp && isScaling)
		{
			// Clamp01 keeps the final frame, where time passes maxScaleTime, exactly on the end
			// scale.
			transform.localScale = Vector3.Lerp(minScale, maxScale, scaleCurve.Evaluate(Mathf.Clamp01(currentScaleTime / maxScaleTime)));
		}
		else if (isScaledUp && isScaling)
		{
			transform.localScale = Vector3.Lerp(maxScale, minScale, scaleCurve.Evaluate(Mathf.Clamp01(currentScaleTime / maxScaleTime)));
		}
		
		if (isScaling && currentScaleTime > maxScaleTime)
		{
			enabled = false;
			isScaling = false;
			isScaledUp = !isScaledUp;

			if (doneCallback != null)
			{
				// The callback is cleared before it is called, so it can set a new callback for
				// the next animation.
				Action tmpCallback = doneCallback;
				doneCallback = null;
				tmpCallback();
			}
		}
	}

	public void ForceScaleDown()
	{
		// Jumps straight to minScale and stops; doneCallback is left in place.
		enabled = false;
		delay = 0;
		isScaling = false;
		isScaledUp = false;
		transform.localScale = minScale;
	}

	public void ScaleDown(float delay = 0, float duration = 1)
	{
	    // Because isScaledUp flips only at the end, this call is ignored while a scale-up is still
	    // running.
	    if (!isScaledUp)
	    {
	        return;
	    }

		this.delay = delay;
		enabled = true;
		if (isScaling)
		{
			// Keeps the elapsed fraction on the new duration: 0.3 s of 1 s with duration 2
			// gives 0.6 s.
			currentScaleTime = Mathf.Max((currentScaleTime / maxScaleTime) * duration, 0);
			maxScaleTime = duration;
			isScaling = true;
		}
		else
		{
			maxScaleTime = duration;
			currentScaleTime = 0;
			isScaling = true;
		}
	}

    public void ScaleUp(float duration = 1)
    {
		// Likewise ignored while a scale-down is running, since isScaledUp is still true then.
		if (isScaledUp)
		{
			return;
		}
        enabled = true;
        if (isScaling)
        {
            currentScaleTime = Mathf.Max((currentScaleTime / maxScaleTime) * duration, 0);
            maxScaleTime = duration;
            isScaling = true;
        }
        else
        {
            maxScaleTime = duration;
            currentScaleTime = 0;
            isScaling = true;
        }
    }
}

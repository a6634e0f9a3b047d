/*
 * Animates uniform local scale over doneTime seconds as curve(time / doneTime) * scaleMultiplier +
 * constantScaleAdd; past doneTime it applies the curve's value at 1, disables itself and fires
 * doneCallback. Example: a curve value of 0.5, multiplier 2 and add 1 give scale 2.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScaleThis : MonoBehaviour
{
    public AnimationCurve scaleCurve;

    public float scaleMultiplier = 1.0f;
    public float constantScaleAdd = 1.0f;
    public float doneTime = 1.0f;

    public bool startOnEnable = true;
    public bool clearCallbackWhenDone = true;

    public UnityEvent doneCallback;

    float time;

    private void OnEnable()
    {
        // With startOnEnable false, time starts at doneTime, so the next Update applies the final
        // scale and disables the component.
        if (startOnEnable)
            time = 0;
        else
            time = doneTime;
    }

    void Update()
    {
        time += Time.deltaTime;

        if (time > doneTime)
        {
            this.transform.localScale = Vector3.one * (scaleCurve.Evaluate(1) * scaleMultiplier + constantScaleAdd);
            this.enabled = false;
            if (doneCallback != null)
            {
                // Clearing before Invoke makes the callback fire once; the copy is still invoked.
                UnityEvent temp = doneCallback;
                if (clearCallbackWhenDone)
                    doneCallback = null;
                temp.Invoke();
            }

        }
        else this.transform.localScale = Vector3.one * (scaleCurve.Evaluate(time / doneTime) * scaleMultiplier + constantScaleAdd);
    }

    /// <summary>
    /// Enabling can run OnEnable, which sets time to doneTime since startOnEnable is now false; the
    /// final time = 0 overrides it. A negative targetTime keeps doneTime.
    /// </summary>
    public void TriggerScaling(float targetTime = -1.0f)
    {
        startOnEnable = false;
        this.enabled = true;

        if(targetTime >= 0)
        doneTime = targetTime;

        time = 0;
    }
}

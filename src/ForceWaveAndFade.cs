/*
 * Grows the object from minSize to maxSize over maxDuration seconds and, after fadeOutAfter, fades
 * the material's _BumpAmt from maxStrength to zero. Play restarts the wave; Done tells when it has
 * finished.
 */
using UnityEngine;

public class ForceWaveAndFade : MonoBehaviour
{
	public MeshRenderer renderer;

	private Material renderersMaterial;

	public float maxStrength = 15f;

	public float fadeOutAfter;

	public float minSize;

	public float maxSize;

	private float duration;

	public float maxDuration = 1f;

	private bool hasInited;

	private void Start()
	{
		Init();
	}

	public void Init()
	{
		if (!hasInited)
		{
			hasInited = true;
			if (renderer == null)
			{
				renderer = GetComponent<MeshRenderer>();
			}
			// renderer.material gives this renderer its own material, so setting _BumpAmt does not
			// change other objects sharing it.
			renderersMaterial = renderer.material;
			transform.localScale = new Vector3(minSize, minSize, minSize);
		}
	}

	private void Update()
	{
		if (duration > maxDuration)
		{
			enabled = false;
			return;
		}
		duration += Time.deltaTime;
		float size = Mathf.Lerp(minSize, maxSize, duration / maxDuration);
		transform.localScale = new Vector3(size, size, size);
		if (duration >= fadeOutAfter)
		{
			// Example: maxDuration 1, fadeOutAfter 0.6 and duration 0.8 give fade 0.5.
			float fade = 1f - (duration - fadeOutAfter) / (maxDuration - fadeOutAfter);
			renderersMaterial.SetFloat("_BumpAmt", maxStrength * fade);
		}
	}

	public void Play()
	{
		enabled = true;
		duration = 0f;
		float size = Mathf.Lerp(minSize, maxSize, duration / maxDuration);
		transform.localScale = new Vector3(size, size, size);
		renderersMaterial.SetFloat("_BumpAmt", maxStrength);
	}

	public bool Done()
	{
		return duration >= maxDuration;
	}
}

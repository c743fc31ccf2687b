/*
 * Plays the attached AudioSource after a delay and for a set time. Beep's coroutine only raises
 * and lowers a target volume, and FixedUpdate ramps the real volume toward it. Overlapping beeps
 * share one target, so the first beep to finish silences the later ones.
 */
using System.Collections;
using UnityEngine;

public class Beeper : MonoBehaviour
{
	AudioSource audioSource;
	float targetVolume;
	float currentVolume;
	float volumeChangeSpeed = 50f;

	// Use this for initialization
	void Start()
	{
		audioSource = transform.GetComponent<AudioSource>();
		audioSource.volume = 0;
	}

	public void Beep(float delay, float duration)
	{
		StartCoroutine(StartBeep(delay, duration));
	}

	IEnumerator StartBeep(float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		audioSource.Play();
		targetVolume = 1;
		yield return new WaitForSeconds(duration);
		targetVolume = 0;
	}

	void FixedUpdate()
	{
		// The ramp moves 50 units per second, so a full 0 to 1 fade takes about 0.02 s. Min and
		// Max stop the volume from passing the target.
		if (targetVolume >= currentVolume)
		{
			currentVolume = Mathf.Min(currentVolume + Time.deltaTime * volumeChangeSpeed, targetVolume);
		}
		else
		{
			currentVolume = Mathf.Max(currentVolume - Time.deltaTime * volumeChangeSpeed, targetVolume);
		}
		// SmoothStep eases the straight ramp, so the volume starts and stops changing gently.
		audioSource.volume = Mathf.SmoothStep(0f, 1f, currentVolume);
	}
}

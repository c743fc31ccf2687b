/*
 * Fades and poses each hand model. A show power is eased toward a target and used to scale the
 * alpha of the renderer's second material. Named "Button" animation states are scrubbed by setting
 * their normalizedTime directly, because their speed is set to zero. PlayClampAnimation drives the
 * first two hands to the end of a clip at a fixed rate. SetHand moves one hand, dimmed or full,
 * toward the start or end of its clip. The arrays are parallel and indexed by hand, so hand and
 * handRenderer must be the same length.
 */
using UnityEngine;

public class Hand_Controller : MonoBehaviour {

	public MenuLogic menuLogic;

	public GameObject[] hand;
	public Renderer[] handRenderer;

	private Animation[] handAnimation;

	private float[] handShowPower;
	private float[] handTargetShowPower;

	/// <summary>
	/// Base colors are captured in Start, and each frame only their alpha is scaled.
	/// </summary>
	private Color[] handColor;

	private AnimationState[] currentAnimation;
	private float[] currentAnimationTarget;

	/// <summary>
	/// One flag shared by every hand, so the most recent call decides the scrub mode for all of
	/// them.
	/// </summary>
	private bool animationDoLerp = true;

	// Use this for initialization
	void Start () {
	
		handAnimation = new Animation[hand.Length];

		handShowPower = new float[hand.Length];
		handTargetShowPower = new float[hand.Length];

		handColor = new Color[hand.Length];

		currentAnimation = new AnimationState[hand.Length];
		currentAnimationTarget = new float[hand.Length];

		for (int i = 0; i < hand.Length; i++) {
			handAnimation[i] = hand[i].GetComponent<Animation>();
			handShowPower[i] = 0.0f;
			handTargetShowPower[i] = 0.0f;
			handColor[i] = handRenderer[i].materials[1].color;

			handRenderer[i].materials[1].color = new Color(handColor[i].r, handColor[i].g, handColor[i].b, handColor[i].a * handShowPower[i]);
			handRenderer[i].enabled = false;
		}

	}
	
	// Update is called once per frame
	void Update () {

		for (int i = 0; i < hand.Length; i++) {
			// Exponential approach at a rate of 3 per second.
			handShowPower[i] += (handTargetShowPower[i] - handShowPower[i]) * Time.deltaTime * 3.0f;

			if (handShowPower[i] > 0.01f) {
				// Hands are only ever drawn in desktop mode.
				handRenderer[i].enabled = menuLogic.DesktopMode;
			} else {
				handRenderer[i].enabled = false;
			}

			handRenderer[i].materials[1].color = new Color(handColor[i].r, handColor[i].g, handColor[i].b, handColor[i].a * Mathf.SmoothStep(0.0f, 1.0f, handShowPower[i]));

			if (currentAnimation[i] != null) {
				if (animationDoLerp) {
					currentAnimation[i].normalizedTime = Mathf.Lerp(currentAnimation[i].normalizedTime, currentAnimationTarget[i], Time.deltaTime * 12.0f);
				} else {
					// Constant-rate mode moves 0.25 of the clip per second, so a full pass takes 4
					// s, clamped to the range 0 to 1.
					currentAnimation[i].normalizedTime = Mathf.Clamp01(currentAnimation[i].normalizedTime + Mathf.Sign(currentAnimationTarget[i] - currentAnimation[i].normalizedTime) * 0.25f * Time.deltaTime);
				}
			}
		}



	}

	public void PlayClampAnimation(int buttonNr) {
		animationDoLerp = false;

		// The clip is named "Button" plus buttonNr + 1, so buttonNr 0 plays "Button1". It is
		// rewound before the 0.7 s crossfade.
		handAnimation[0]["Button" + (buttonNr+1)].normalizedTime = 0.0f;
		handAnimation[1]["Button" + (buttonNr+1)].normalizedTime = 0.0f;
		handAnimation[0].CrossFade("Button" + (buttonNr+1), 0.7f);
		handAnimation[1].CrossFade("Button" + (buttonNr+1), 0.7f);

		handTargetShowPower[0] = 1.0f;
		handTargetShowPower[1] = 1.0f;

		currentAnimationTarget[0] = 1.0f;
		currentAnimationTarget[1] = 1.0f;
		currentAnimation[0] = handAnimation[0]["Button" + (buttonNr+1)];
		currentAnimation[1] = handAnimation[1]["Button" + (buttonNr+1)];

		// With zero speed the clip does not advance on its own; Update moves it.
		currentAnimation[0].normalizedSpeed = 0.0f;
		currentAnimation[1].normalizedSpeed = 0.0f;


	}

	public void SetHand(int handIndex, int buttonNr, bool active, bool doLerp = true) {
		animationDoLerp = doLerp;
		if (buttonNr >= 0) {
			
			// An active hand is fully shown and aims for the clip's end. An inactive hand shows at
			// 0.65 and aims for the start.
			handTargetShowPower[handIndex] = active? 1.0f : 0.65f;

			handAnimation[handIndex].CrossFade("Button" + (buttonNr+1));
			currentAnimation[handIndex] = handAnimation[handIndex]["Button" + (buttonNr+1)];
			currentAnimation[handIndex].normalizedSpeed = 0.0f;
			currentAnimationTarget[handIndex] = active? 1.0f : 0.0f;
		} else {
			// A negative buttonNr fades the hand out and leaves its animation target unchanged.
			handTargetShowPower[handIndex] = 0.0f;
		}


	}
}

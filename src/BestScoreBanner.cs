/*
 * Fades a world-space banner quad in and out by animating its material's alpha over fadeTime
 * seconds, using a four-state machine. FadeIn and FadeOut start a Timer. While a fade is running,
 * Update sets alpha from the timer's completion each frame. The timer notification applies alpha
 * once more and settles the state. FadeOut also launches fireworks above the player and a jingle.
 * The timer is created in Start, so a fade started before Start has run has no timer.
 */
using UnityEngine;

public class BestScoreBanner : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so the most recently awoken banner is the one other code reaches.
	/// </summary>
	public static BestScoreBanner Instance;

	enum BestScoreBannerState {
		FADE_IN,
		FADE_OUT,
		FADED_OUT,
		FADED_IN
	}
	Timer fadeTimer;

	public CustomQuad quad;

	/// <summary>
	/// Per-renderer material taken from the quad, whose "_Color" alpha every fade writes.
	/// </summary>
	Material mat;

	/// <summary>
	/// Reused colour whose RGB stays white; only its alpha is changed before each SetColor.
	/// </summary>
	Color white;

	public float fadeTime;

	public ParticleSystem fireworks;

	MeshRenderer meshrender;

	BestScoreBannerState state;

	public AudioSource jingleAudio;

	void Awake () {
		meshrender = GetComponent<MeshRenderer>();
		state = BestScoreBannerState.FADED_OUT;

		white = Color.white;
		Instance = this;

		mat = quad.GetComponent<MeshRenderer>().material;
		ForceFadedOut();
	}

	void Start () {
		fadeTimer = new Timer(fadeTime, false);
		fadeTimer.Notified += OnTimerComplete;
	}

	/// <summary>
	/// Applies the fade's alpha one last time from the timer, then moves to a settled state so
	/// Update stops animating.
	/// </summary>
	void OnTimerComplete (TimerNotification notification) {
		switch (state) {
			case BestScoreBannerState.FADE_IN:
				meshrender.enabled = true;
				UpdateFadeIn();
				state = BestScoreBannerState.FADED_IN;
			break;

			case BestScoreBannerState.FADE_OUT:
				meshrender.enabled = false;
				UpdateFadeOut();
				state = BestScoreBannerState.FADED_OUT;
			break;
		}
	}


	public void ForceFadedIn () {
		state = BestScoreBannerState.FADED_IN;

		white.a = 1.0f;
		mat.SetColor("_Color", white);

		meshrender.enabled = true;
	}

	public void ForceFadedOut () {
		state = BestScoreBannerState.FADED_OUT;

		white.a = 0f;
		mat.SetColor("_Color", white);

		meshrender.enabled = false;
	}

	public void FadeIn() {
		state = BestScoreBannerState.FADE_IN;
		fadeTimer.Start(false);
		meshrender.enabled = true;

	}

	public void FadeOut () {
		// A FadeOut during a fade-in or when already hidden is ignored, so the fireworks and
		// jingle fire only from the fully shown state.
		if (state == BestScoreBannerState.FADED_IN) {
			state = BestScoreBannerState.FADE_OUT;
			fadeTimer.Start(false);

			fireworks.gameObject.transform.position = Player.Instance.transform.position + new Vector3(0f, 2f, 0f);
			fireworks.Play();

			jingleAudio.Play();
		}
	}

	/// <summary>
	/// For bestScore 5, the quad spans x and y from the leftmost to the rightmost tile of row 4, at
	/// row 5's z moved 0.51 nearer.
	/// </summary>
	public void SetBannerPosition (int bestScore ) {
		quad.SetScale(30f, 1);

		int row = bestScore;
		Tile rowLeftTile = MapGeneration.Instance.GetLeftMostTileForRow(row);
		Tile rowRightTile = MapGeneration.Instance.GetRightMostTileForRow(row);

		Tile topRowLeftTile = MapGeneration.Instance.GetLeftMostTileForRow(row-1);
		Tile topRowRightTile = MapGeneration.Instance.GetRightMostTileForRow(row-1);

		Vector3 A = new Vector3( topRowLeftTile.transform.position.x, topRowLeftTile.transform.position.y, rowLeftTile.transform.position.z + -0.51f);
		Vector3 C = new Vector3( topRowRightTile.transform.position.x, topRowRightTile.transform.position.y, rowRightTile.transform.position.z + -0.51f);

		quad.Draw(A, C, 1);
	}

	void UpdateFadeIn () {
		float t = fadeTimer.GetCompletion();
		// With completion 0.25, alpha is 0.25 here and 0.75 when fading out.
		white.a = t;
		mat.SetColor("_Color", white);
	}

	void UpdateFadeOut () {
		float t = fadeTimer.GetCompletion();
		white.a = 1.0f - t;
		mat.SetColor("_Color", white);
	}

	void Update () {
		switch (state) {
			case BestScoreBannerState.FADE_IN:
				UpdateFadeIn();
			break;

			case BestScoreBannerState.FADE_OUT:
				UpdateFadeOut();
			break;
		}
	}
}

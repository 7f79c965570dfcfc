/*
 * Animates a GameObject by tweening its position, z rotation, scale, sprite alpha and shadow
 * alpha. Each tween method stores a start value and a delta or target and creates an
 * Interpolation. Update applies the curve's current Value each frame and drops the curve once its
 * Position reaches 1. The transitioning flag is rebuilt every Update and is true only while a
 * position, rotation, scale or sprite-alpha curve ran that frame. The class also converts between
 * world and grid coordinates through the Level singleton, handles hits, breaking and respawning,
 * and keeps a detached shadow under the entity.
 */
using UnityEngine;
using System.Collections;

public class Entity : MonoBehaviour {

	// Transition
	public bool transitioning = false;

	// Position interpolation
	private Vector3 deltaPosition;
	/// <summary>
	/// Start point of the current move; Update lerps from here to initialPosition + deltaPosition,
	/// and GetTargetGridPosition reads the same pair.
	/// </summary>
	private Vector3 initialPosition;
	private Interpolation positionCurve;

	// Rotation interpolation
	private float targetRotation;
	/// <summary>
	/// Start angle in degrees; targetRotation may lie outside 0 to 360 after SmoothRotate adjusts
	/// it.
	/// </summary>
	private float initialRotation;
	private Interpolation rotationCurve;

	// Scale interpolation
	private Vector3 deltaScale;
	/// <summary>
	/// Update sets the scale to initialScale + deltaScale * value, so the tween moves from the
	/// start to the target.
	/// </summary>
	private Vector3 initialScale;
	private Interpolation scaleCurve;

	// Color interpolation
	private float deltaAlpha;
	/// <summary>
	/// Sprite alpha tween; the shadow follows these same values unless its own curve below is
	/// running.
	/// </summary>
	private float initialAlpha;
	private Interpolation alphaCurve;

	/// <summary>
	/// Separate shadow alpha tween started by HideShadow and ShowShadow; it does not set
	/// transitioning.
	/// </summary>
	private float shadowDeltaAlpha;
	private float shadowInitialAlpha;
	private Interpolation shadowAlphaCurve;

	// Life
	public int hitPoints = 1;
	/// <summary>
	/// Counts Hit calls since the last Respawn; Break fires once it reaches hitPoints.
	/// </summary>
	protected int hitsTaken = 0;
	public bool dead = false;
	public GameObject breakParticles;
	public Color breakParticleColor;

	// Shadow
	public GameObject shadow;

	// =========================================================================

	protected void Start() {

	}

	protected void Update() {

		// Cleared first so the flag reflects only curves that ran this frame; a curve that
		// finishes in this Update still counts for this frame.
		transitioning = false;

		// Interpolates position over time
		if( positionCurve != null ) { 

			transitioning = true;

			float time = positionCurve.Value();

			// Vector3.Lerp clamps its parameter to 0 to 1, so curve values beyond that range do
			// not carry the entity past either end.
			transform.position = Vector3.Lerp( initialPosition, initialPosition + deltaPosition, time );

			// The curve is dropped once its Position reaches 1; the last applied value stays in
			// place.
			if( positionCurve.Position() >= 1.0f ) {
				positionCurve = null;
			}
		}

		// Interpolates rotation over time
		if( rotationCurve != null ) { 

			transitioning = true;

			float time = rotationCurve.Value();

			// Plain lerp on degrees, so the short-way adjustment made in SmoothRotate decides
			// which way the entity turns.
			float rotationNow = Mathf.Lerp( initialRotation, targetRotation, time );
			transform.rotation = Quaternion.Euler( 0, 0, rotationNow );

			if( rotationCurve.Position() >= 1.0f ) {
				rotationCurve = null;
			}
		}

		// Interpolates scale over time
		if( scaleCurve != null ) {

			transitioning = true;

			float time = scaleCurve.Value();

			// Unlike position, scale is not clamped, so curve values outside 0 to 1 overshoot or
			// undershoot the target.
			transform.localScale = initialScale + deltaScale * time;
			// A shadow parented to the entity already scales with it; only a detached shadow is
			// copied.
			if( shadow && shadow.transform.parent != transform )
				shadow.transform.localScale = transform.localScale;

			if( scaleCurve.Position() >= 1.0f ) {
				scaleCurve = null;
			}
		}

		// Interpolates alpha over time
		if( alphaCurve != null ) {

			transitioning = true;

			float time = alphaCurve.Value();

			// The current color is read first so that only alpha changes and red, green and blue
			// stay.
			Color color = GetComponent<SpriteRenderer>().color;
			color.a = initialAlpha + deltaAlpha * time;
			GetComponent<SpriteRenderer>().color = color;

			// With no shadow curve active, the shadow fades together with the sprite.
			if( shadowAlphaCurve == null ) {

				if( shadow != null && shadow.GetComponent<SpriteRenderer>() != null ) {
					color = shadow.GetComponent<SpriteRenderer>().color;
					color.a = initialAlpha + deltaAlpha * time;
					shadow.GetComponent<SpriteRenderer>().color = color;
				} else if( shadow != null && shadow.renderer != null ) {
					color = shadow.renderer.material.color;
					// A non-sprite shadow gets half the sprite's alpha, since it rests at 0.5 alpha
					// when fully shown.
					color.a = ( initialAlpha + deltaAlpha * time ) * 0.5f;
					shadow.renderer.material.color = color;
				}

			}

			if( alphaCurve.Position() >= 1.0f ) {
				alphaCurve = null;
			}
		}

		// Does not set transitioning, so a shadow-only fade does not hold back buffered Player
		// input.
		if( shadowAlphaCurve != null ) {

			float time = shadowAlphaCurve.Value();

			// A sprite shadow is checked first; the material branch runs only when the shadow has
			// no SpriteRenderer.
			if( shadow != null && shadow.GetComponent<SpriteRenderer>() != null ) {
				Color color = shadow.GetComponent<SpriteRenderer>().color;
				color.a = shadowInitialAlpha + shadowDeltaAlpha * time;
				shadow.GetComponent<SpriteRenderer>().color = color;
			} else if( shadow != null && shadow.renderer != null ) {
				Color color = shadow.renderer.material.color;
				color.a = shadowInitialAlpha + shadowDeltaAlpha * time;
				shadow.renderer.material.color = color;
			}

			if( shadowAlphaCurve.Position() >= 1.0f ) {
				shadowAlphaCurve = null;
			}
		}

		// Moves the shadow when the entity moves
		if( shadow && shadow.transform.parent != transform )
			shadow.transform.position = new Vector3( transform.position.x, transform.position.y, shadow.transform.position.z );
	}

	// Translation helpers ------------------------------------------------------

	public void MoveToGridPosition( Vector2 gridPosition ) {

		// Calculate grid offset
		Vector2 gridOffset = Vector2.zero;
		// Centres the grid on the world origin: with gridSize 1 and gridDimensions.x 5, offset x
		// is -2, so column 0 sits at x -2 and column 4 at x 2.
		gridOffset.x = -Singleton<Level>.Instance.gridSize * ( Singleton<Level>.Instance.gridDimensions.x - 1 ) / 2;
		gridOffset.y = -Singleton<Level>.Instance.gridSize * ( Singleton<Level>.Instance.gridDimensions.y - 1 ) / 2;

		// Set position
		Vector3 targetPosition = transform.position;
		targetPosition.x = gridOffset.x + gridPosition.x * Singleton<Level>.Instance.gridSize;
		targetPosition.y = gridOffset.y + gridPosition.y * Singleton<Level>.Instance.gridSize;

		// Jumps at once; the zero delta below makes any position curve still running lerp between
		// two equal points, holding the entity here until that curve ends.
		transform.position = targetPosition;
		// Cancel existing tweens
		initialPosition = transform.position;
		deltaPosition = Vector2.zero;

	}

	public Vector2 GetGridPosition( Vector3 position ) {

		// Calculate grid offset
		Vector2 gridOffset = Vector2.zero;
		gridOffset.x = -Singleton<Level>.Instance.gridSize * ( Singleton<Level>.Instance.gridDimensions.x - 1 ) / 2;
		gridOffset.y = -Singleton<Level>.Instance.gridSize * ( Singleton<Level>.Instance.gridDimensions.y - 1 ) / 2;

		// Inverse of MoveToGridPosition, rounded to the nearest cell: with the example above,
		// world x 0.4 gives (0.4 + 2) / 1 = 2.4, which is cell 2.
		return new Vector2( Mathf.RoundToInt( ( position.x - gridOffset.x ) / Singleton<Level>.Instance.gridSize ), 
		                    Mathf.RoundToInt( ( position.y - gridOffset.y ) / Singleton<Level>.Instance.gridSize ) );

	}

	public Vector2 GetGridPosition() {

		return GetGridPosition( transform.position );

	}

	public Vector2 GetTargetGridPosition() {

		// While a move delta is set, reports the destination cell; a zero delta, as left by
		// MoveToGridPosition, falls back to the current position.
		if( deltaPosition != Vector3.zero ) {
			return GetGridPosition( initialPosition + deltaPosition );
		} else {
			return GetGridPosition();
		}

	}

	// End Translation helpers --------------------------------------------------

	// Start Positioning --------------------------------------------------------

	// Translate a player smoothly over a duration
	public void SmoothTranslate( Vector3 target, float transitionTime, float wait ) {
		deltaPosition = target - transform.position;
		initialPosition = transform.position;
		// The tween's start time is Time.time + wait, so the move can be scheduled ahead.
		positionCurve = new Interpolation( 0.0f, 1.0f, transitionTime, Time.time + wait, Interpolation.SineSlowStartEnd );
		// A zero duration also places the entity on the target immediately, in addition to
		// creating the curve.
		if( transitionTime == 0 )
			transform.position = target;
	}

	public void SmoothTranslate( Vector3 target, float transitionTime ) {
		SmoothTranslate( target, transitionTime, 0 );
	}

	// Translate an entity smoothly at a constant speed
	public void SmoothTranslateWithSpeed( Vector3 target, float transitionSpeed ) {
		deltaPosition = target - transform.position;
		initialPosition = transform.position;
		// Duration is distance over speed: 3 units at speed 6 gives a 0.5 s tween, starting now.
		positionCurve = new Interpolation( 0.0f, 1.0f, Vector3.Distance( transform.position, target ) / transitionSpeed, Interpolation.SineSlowStartEnd );
	}

	// Rotate a player smoothly to a specified rotation
	public void SmoothRotate( float target, float transitionTime ) {
		targetRotation = target;
		// eulerAngles.z lies in 0 to 360, so the target is shifted by a full turn when the gap
		// exceeds half a turn: from 350 to 10 the gap is 340, the target becomes 370, and the
		// entity turns 20 degrees instead of 340.
		initialRotation = transform.eulerAngles.z;
		// Adjust target rotation so lerp does not turn the long way around
		if( Mathf.Abs( targetRotation - initialRotation ) > 180.0f ) {
			targetRotation += ( targetRotation < initialRotation ? 360 : -360 );
		}
		rotationCurve = new Interpolation( 0.0f, 1.0f, transitionTime, Interpolation.SineSlowStartEnd );
		if( transitionTime == 0 )
			transform.rotation = Quaternion.Euler( 0, 0, targetRotation );
	}

	public void Bounce( Vector3 target, float transitionTime ) {
		deltaPosition = target - transform.position;
		initialPosition = transform.position;
		// Same start and delta as SmoothTranslate, but driven by the CosPulse curve instead of
		// SineSlowStartEnd; Player calls it with a third of a cell when bumping a blocked tile.
		positionCurve = new Interpolation( 0.0f, 1.0f, transitionTime, Interpolation.CosPulse );
		if( transitionTime == 0 )
			transform.position = target;
	}

	public void Scale( Vector3 target, float transitionTime, float wait, System.Func<float, float> timeWarp, AnimationCurve curve ) {

		// Only a positive duration starts a tween; zero or less sets the scale right away, and any
		// running scale curve is left in place and keeps writing the scale on later frames.
		if( transitionTime > 0 ) {
			deltaScale = target - transform.localScale;
			initialScale = transform.localScale;

			// An AnimationCurve, when given, takes priority over the timeWarp function.
			if( curve != null ) {
				scaleCurve = new Interpolation( 0.0f, 1.0f, transitionTime, Time.time + wait, curve );
			} else {
				scaleCurve = new Interpolation( 0.0f, 1.0f, transitionTime, Time.time + wait, timeWarp );
			}
		} else {
			transform.localScale = target;
			if( shadow && shadow.transform.parent != transform )
				shadow.transform.localScale = transform.localScale;
		}
	}

	public void Scale( Vector3 target, float transitionTime, float wait, AnimationCurve curve ) {
		Scale( target, transitionTime, wait, null, curve );
	}

	public void Scale( Vector3 target, float transitionTime, float wait, System.Func<float, float> timeWarp ) {
		Scale( target, transitionTime, wait, timeWarp, null );
	}

	public void Flicker( float rate, float length ) {
		StartCoroutine( FlickerCor( rate, length ) );
	}

	/// <summary>
	/// Starts hidden, then toggles visibility each time floor(timer / rate) changes: with rate 0.1
	/// and length 0.5 it toggles near 0.1, 0.2, 0.3 and 0.4 s, checked once per frame. It stops
	/// early when the entity dies or the level is over, and shows the sprite at the end unless the
	/// entity is dead.
	/// </summary>
	protected IEnumerator FlickerCor( float rate, float length ) {

		float timer = 0;

		SpriteRenderer ren = GetComponent<SpriteRenderer>();
		// Without a SpriteRenderer the coroutine ends at once and nothing flickers.
		if( ren == null ) yield break;
		Hide();

		int flickers = 0;
		while( timer < length && dead == false && Singleton<Level>.Instance.over == false ) {

			int flickersNow = Mathf.FloorToInt( timer / rate );
			if( flickersNow != flickers ) {
				// ren.enabled serves as the visibility state, since Hide and Show with no time
				// disable and enable the renderer.
				if( ren.enabled ) {
					Hide();
				} else {
					Show();
				}
				flickers = flickersNow;
			}

			timer += Time.deltaTime;
			yield return null;
		}

		if( dead == false )
			Show();
	}

	// Break an entity
	public void Hit() {
		// Every hit is counted; the dead check keeps an already broken entity from breaking again.
		hitsTaken++;
		if( hitsTaken >= hitPoints && dead == false )
			Break();
	}

	public void Break() {
		if( collider2D )
			GetComponent<Collider2D>().enabled = false;
		dead = true;
		StartCoroutine( BreakAnim() );
	}

	/// <summary>
	/// Swells to 1.2 times unit size over 0.12 s, then hides the sprite and shadow and spawns the
	/// break particles at the entity's position.
	/// </summary>
	private IEnumerator BreakAnim() {

		float expandTime = 0.12f;
		Scale( Vector3.one * 1.2f, expandTime, 0, Interpolation.SineSlowEnd );

		yield return new WaitForSeconds( expandTime );
		// A Respawn during the swell clears dead, which cancels the hiding and the particles.
		if( dead == false )
			yield break;
		if( GetComponent<SpriteRenderer>() ) {
			GetComponent<SpriteRenderer>().enabled = false;
		}
		if( shadow && shadow.GetComponent<SpriteRenderer>() ) {
			shadow.GetComponent<SpriteRenderer>().enabled = false;
		} else if( shadow && shadow.renderer ) {
			shadow.renderer.enabled = false;
		}

		if( breakParticles ) {
			Object.Instantiate( breakParticles, transform.position, Quaternion.identity );
		}
	}

	/// <summary>
	/// Acts only on a dead entity. It re-enables the renderers and collider and clears the
	/// position, rotation, scale and alpha curves; the shadow alpha curve, the current scale and
	/// the alpha values are left as they are.
	/// </summary>
	public void Respawn() {

		if( dead == false )
			return;

		dead = false;
		hitsTaken = 0;

		if( GetComponent<SpriteRenderer>() ) {
			GetComponent<SpriteRenderer>().enabled = true;
		}
		if( shadow && shadow.GetComponent<SpriteRenderer>() ) {
			shadow.GetComponent<SpriteRenderer>().enabled = true;
		} else if( shadow && shadow.renderer ) {
			shadow.renderer.enabled = true;
		}
		if( collider2D ) {
			GetComponent<Collider2D>().enabled = true;
		}
		positionCurve = null;
		rotationCurve = null;
		scaleCurve = null;
		alphaCurve = null;
	}

	// Fade alpha over time
	public void Hide( float time ) {

		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if( sprite == null )
			return;

		if( time > 0 ) {
			deltaAlpha = -sprite.color.a;
			initialAlpha = sprite.color.a;
			alphaCurve = new Interpolation( 0, 1, time );
		} else {
			Color from = sprite.color;
			from.a = 0;
			sprite.color = from;
			sprite.enabled = false;
			if( shadow != null ) {
				if( shadow.GetComponent<SpriteRenderer>() != null ) {
					sprite = shadow.GetComponent<SpriteRenderer>();
					from = sprite.color;
					from.a = 0;
					sprite.color = from;
					sprite.enabled = false;
				} else if( shadow.renderer != null ) {
					from = shadow.renderer.material.color;
					from.a = 0;
					shadow.renderer.material.color = from;
					shadow.renderer.enabled = false;
				}

			}
		}
	}

	public void Hide() {
		Hide( 0 );
	}

	// Fade alpha over time
	public void Show( float time ) {

		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if( sprite == null )
			return;

		if( time > 0 ) {
			deltaAlpha = 1 - sprite.color.a;
			initialAlpha = sprite.color.a;
			alphaCurve = new Interpolation( 0, 1, time );
		} else {
			Color from = sprite.color;
			from.a = 1;
			sprite.color = from;
			sprite.enabled = true;
			if( shadow != null ) {
				if( shadow.GetComponent<SpriteRenderer>() != null ) {
					sprite = shadow.GetComponent<SpriteRenderer>();
					from = sprite.color;
					from.a = 1;
					sprite.color = from;
					sprite.enabled = true;
				} else if( shadow.renderer != null ) {
					from = shadow.renderer.material.color;
					from.a = 0.5f;
					shadow.renderer.material.color = from;
					shadow.renderer.enabled = true;
				}

			}
		}
	}

	public void Show() {
		Show( 0 );
	}

	// Helpers ------------------------------------------------------------------

	public void SetSprite( Sprite sprite ) {
		if( GetComponent<SpriteRenderer>() ) {
			GetComponent<SpriteRenderer>().sprite = sprite;
		}
	}

	public void SetShadowSprite( Sprite sprite ) {
		if( shadow && shadow.GetComponent<SpriteRenderer>() ) {
			shadow.GetComponent<SpriteRenderer>().sprite = sprite;
		}
	}

	// Queries ------------------------------------------------------------------

	// Check if scaling is in progress
	public bool IsScaling() {
		// Only the scale curve is checked; position, rotation and alpha tweens do not count.
		return scaleCurve != null;
	}

	public void HideShadow( float time ) {

		// Unity's object comparison makes this true for a missing or destroyed shadow.
		if( shadow == false )
			return;

		if( time > 0 ) {
			// The start alpha is read from the shadow's renderer, and the shadow curve then drives
			// it to 0 in Update.
			SpriteRenderer sprite = shadow.GetComponent<SpriteRenderer>();
			if( sprite )  {
				shadowDeltaAlpha = -sprite.color.a;
				shadowInitialAlpha = sprite.color.a;
			}
			if( shadow.renderer ) {
				shadowDeltaAlpha = -shadow.renderer.material.color.a;
				shadowInitialAlpha = shadow.renderer.material.color.a;
			}
			shadowAlphaCurve = new Interpolation( 0, 1, time );
		} else {
			if( shadow.GetComponent<SpriteRenderer>() != null ) {
				SpriteRenderer sprite = shadow.GetComponent<SpriteRenderer>();
				Color from = sprite.color;
				from.a = 0;
				sprite.color = from;
				sprite.enabled = false;
			} else if( shadow.renderer != null ) {
				Color from = shadow.renderer.material.color;
				from.a = 0;
				shadow.renderer.material.color = from;
				shadow.renderer.enabled = false;
			}

		}
	}

	public void HideShadow() {
		HideShadow( 0 );
	}

	public void ShowShadow( float time ) {

		if( shadow == false )
			return;

		if( time > 0 ) {
			SpriteRenderer sprite = shadow.GetComponent<SpriteRenderer>();
			if( sprite )  {
				shadowDeltaAlpha = 1 - sprite.color.a;
				shadowInitialAlpha = sprite.color.a;
			}
			Renderer ren = shadow.renderer;
			if( ren ) {
				// A non-sprite shadow fades toward 0.5, its fully shown alpha.
				shadowDeltaAlpha = 0.5f - ren.material.color.a;
				shadowInitialAlpha = ren.material.color.a;
			}
			shadowAlphaCurve = new Interpolation( 0, 1, time );
		} else {
			if( shadow.GetComponent<SpriteRenderer>() != null ) {
				SpriteRenderer sprite = shadow.GetComponent<SpriteRenderer>();
				Color from = sprite.color;
				from.a = 1;
				sprite.color = from;
				sprite.enabled = true;
			} else if( shadow.renderer != null ) {
				Color from = shadow.renderer.material.color;
				from.a = 0.5f;
				shadow.renderer.material.color = from;
				shadow.renderer.enabled = true;
			}
		}
	}

	public void ShowShadow() {
		ShowShadow( 0 );
	}

}

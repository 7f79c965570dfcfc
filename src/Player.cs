/*
 * A grid-moving Entity controlled by input. Init reads Modifiers to choose the weapon, a duration
 * multiplier, hit points and a standing-still tile timer. Move first turns to face a new
 * direction, then on a repeat press slides one cell if Level reports the tile open, or bumps
 * otherwise. Input arriving during a tween or a freeze is buffered and replayed by Update. While
 * the round runs, Update kills the tile under a player who stays still too long, ends the level
 * for the other player when that tile is dead, and fades the player out for ninja mode as the
 * modifiers allow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : Entity {

	public int playerNum;
	public Vector2 direction;
	public float transitionTime;
	public float turnTime;
	public float speedModifier;
	public bool frozen;
	/// <summary>
	/// Seconds a player may stay on one tile before it is killed; -1 disables the rule.
	/// </summary>
	private float stillTime = -1;
	private float stillTimer = 0;
	public float stillFlickerRate;
	public float stillFlickerTime;
	public float fallTime;
	public Weapon weapon;
	public GameObject moveInstrutions;
	public GameObject shootInstrutions;
	public bool ninjaMode = false;
	/// <summary>
	/// Only the latest input is kept; Update replays it once no tween is running.
	/// </summary>
	private Vector2 bufferedInput = Vector2.zero;

	public GameObject fadeParticles;
	/// <summary>
	/// Time since the last Flash; the ninja fade happens once it passes Level.fadeTime.
	/// </summary>
	private float fadeTimer = 0;
	private bool faded = false;

	void Start() {
		base.Start();
	}

	void Update() {

		base.Update();

		// The Entity tweens above still run before and after a round.
		if( Singleton<Level>.Instance.started == false || Singleton<Level>.Instance.over == true){
			return;
		}

		// Track how long the player has stayed in the same spot
		if( stillTime > 0 ) {
			stillTimer += Time.deltaTime;
			if( stillTimer >= stillTime ) {
				// Kills the tile under the player after stillTime seconds without moving; a
				// successful move resets stillTimer.
				Singleton<Level>.Instance.KillTileAt( GetGridPosition(), stillFlickerRate, stillFlickerTime );
				stillTimer = 0;
			}
			// Fall if the current tile is dead (or was dead before the player arrived)
			if( Singleton<Level>.Instance.GetTile( GetGridPosition() ).dead ) {
				// The other player wins: playerNum 1 gives 2, anything else gives 1.
				Singleton<Level>.Instance.End( (playerNum==1?2:1) );
				Scale( Vector3.zero, fallTime, 0, Singleton<Level>.Instance.bounceStart );
				Flash();
			}
		}

		// Respond to buffered input
		if( transitioning == false && bufferedInput != Vector2.zero ) {

			// Cleared before Move, which may buffer the input again if the player is frozen.
			Vector2 input = bufferedInput;
			bufferedInput = Vector2.zero;
			Move( input );

		}

		// Handle ninja mode transition
		fadeTimer += Time.deltaTime;
		// In timed mode the fade waits for first input and timeToNinja seconds after start; in both
		// modes it runs once until Flash resets it.
		if( ( Modifiers.CheckModifier( "ninja", "always" ) ||
			( Modifiers.CheckModifier( "ninja", "timed" ) &&
		    Singleton<Level>.Instance.inputReceived && 
		    Time.time - Singleton<Level>.Instance.startTime >= Singleton<Level>.Instance.timeToNinja ) ) && 
		    faded == false ) {

			// fadeTimer grows every frame, so if fadeTime has already passed when the condition
			// first holds, the fade happens at once; ninjaMode is set as soon as the condition
			// holds, before the fade itself.
			SpriteRenderer sprite = GetComponent<SpriteRenderer>();

			if( fadeTimer >= Singleton<Level>.Instance.fadeTime ) {
				faded = true;
				Object.Instantiate( fadeParticles, transform.position, Quaternion.identity );
				Singleton<AudioController>.Instance.Play( "smoke_player" );
				if( sprite != null ) {
					Color from = sprite.color;
					from.a = 0;
					sprite.color = from;
				}
				if( shadow ) {
					sprite = shadow.GetComponent<SpriteRenderer>();
					if( sprite != null ) {
						Color from = sprite.color;
						from.a = 0;
						sprite.color = from;
					} else if( shadow.renderer != null ) {
						Color from = shadow.renderer.material.color;
						from.a = 0;
						shadow.renderer.material.color = from;
					}
				}
			}

			ninjaMode = true;

		}

	}

	public void Init() {

		// Set weapon based on mod
		switch( Modifiers.GetModifier( "weapon" ) ) {
		case "beam":
			weapon = GetComponent<BeamWeapon>();
			break;
		case "projectile":
			weapon = GetComponent<ProjectileWeapon>();
			break;
		default:
			weapon = GetComponent<BeamWeapon>();
			break;
		}

		// Scale movement speed based on mod
		switch( Modifiers.GetModifier( "movement" ) ) {
		case "slow":
			// speedModifier multiplies tween durations, so larger is slower: slow makes moves 4
			// times longer and fast a quarter, so transitionTime 0.2 becomes 0.05 s.
			speedModifier = 4;
			break;
		case "normal":
			speedModifier = 1;
			break;
		case "fast":
			speedModifier = 0.25f;
			break;
		default:
			speedModifier = 1;
			break;
		}

		// Select health based on mod
		switch( Modifiers.GetModifier( "player_hp" ) ) {
		case "1":
			hitPoints = 1;
			break;
		case "2":
			hitPoints = 2;
			break;
		default:
			hitPoints = 1;
			break;
		}
	
		// Send player sinking if in the same place too long
		try {
			// For example "3" kills the tile after 3 s standing still; "0", a negative value or
			// text that is not a number turns the rule off.
			float timer = float.Parse( Modifiers.GetModifier( "break_tiles" ) );
			if( timer > 0 ) {
				stillTime = timer;
			} else {
				stillTime = -1;
			}
		} catch( System.FormatException ) {
			stillTime = -1;
		}
		stillTimer = 0;
		hitsTaken = 0;

		ninjaMode = false;
		frozen = false;

		bufferedInput = Vector2.zero;
	}

	public void Move( Vector2 inputDirection ) {

		// Input is buffered before the dead check, so it is stored even for a dead player.
		if( transitioning || frozen ) {
			bufferedInput = inputDirection;
			return;
		}
		
		if( dead ) {
			return;
		}

		if( inputDirection != Vector2.zero ) {

			// Pressing the facing direction moves one cell or bumps; any other direction only
			// turns.
			if( inputDirection == direction ) {
				Vector2 targetGridSpot = GetGridPosition() + inputDirection;
				if( Singleton<Level>.Instance.TileOpen( targetGridSpot ) == true ) {

					SmoothTranslate( transform.position + (Vector3)inputDirection * Singleton<Level>.Instance.gridSize, transitionTime * speedModifier );
					stillTimer = 0;
					
					Singleton<AudioController>.Instance.Play( "player_move" );

				} else {
					// Blocked: a short bump a third of a cell toward the tile, taking 1.5 times as
					// long as a move.
					Bounce( transform.position + (Vector3)inputDirection * Singleton<Level>.Instance.gridSize / 3, transitionTime * speedModifier * 1.5f );
					
					Singleton<AudioController>.Instance.Play( "player_bump" );
				}
			} else {
				
				// Turning to face the opposite way takes twice the turnTime.
				SmoothRotate( Utils.SignAngle( Vector2.up, inputDirection ), 
				              turnTime * speedModifier * ( inputDirection == -direction ? 2 : 1) );

				Singleton<AudioController>.Instance.Play( "player_rotate" );
			}

			// Set after either branch, so the next press in this direction moves.
			direction = inputDirection;

			if( moveInstrutions != null && moveInstrutions.activeInHierarchy ) {
				moveInstrutions.SendMessage( "FadeOut", 0.2f );
			}

		}
	}

	public void SetDirection( Vector2 targetDirection ) {
		// Rotates at once, without a tween, so that the up axis points along targetDirection.
		transform.rotation = Quaternion.FromToRotation( transform.up, targetDirection ) * transform.rotation;
		direction = targetDirection;
	}

	public void Shoot() {

		weapon.Shoot();

		Singleton<AudioController>.Instance.Play( "player_shoot" );

		if( shootInstrutions != null && shootInstrutions.activeInHierarchy ) {
			shootInstrutions.SendMessage( "FadeOut", 0.2f );
		}
	}

	// Reset alpha
	public void Flash() {
		// Makes the player and shadow visible again, with a non-sprite shadow at 0.5, and restarts
		// the ninja fade countdown.
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if( sprite != null ) {
			Color from = sprite.color;
			from.a = 1;
			sprite.color = from;
		}
		if( shadow ) {
			sprite = shadow.GetComponent<SpriteRenderer>();
			if( sprite != null ) {
				Color from = sprite.color;
				from.a = 1;
				sprite.color = from;
			} else if( shadow.renderer != null ) {
				Color from = shadow.renderer.material.color;
				from.a = 0.5f;
				shadow.renderer.material.color = from;
			}
		}
		faded = false;
		fadeTimer = 0;
	}

	public void Freeze( float time ) {
		StartCoroutine( FreezeCor( time ) );
	}

	/// <summary>
	/// Overlapping freezes are not tracked separately; the first one to finish clears frozen.
	/// </summary>
	IEnumerator FreezeCor( float time ) {

		frozen = true;
		yield return new WaitForSeconds( time );
		frozen = false;

	}

	// Helpers

	string DirectionToString( Vector2 direction ) {

		// Picks the axis direction with the largest dot product, and ties keep the earlier of Up,
		// Right, Down, Left, so (1, 1) gives Up and a zero vector gives Up.
		string result = "Up";
		float max = Vector2.Dot( direction, Vector2.up );
		if( Vector2.Dot( direction, Vector2.right ) > max ) {
			result = "Right";
			max = Vector2.Dot( direction, Vector2.right );
		} 
		if( Vector2.Dot( direction, -Vector2.up ) > max ) {
			result = "Down";
			max = Vector2.Dot( direction, -Vector2.up );
		} 
		if( Vector2.Dot( direction, -Vector2.right ) > max ) {
			result = "Left";
			max = Vector2.Dot( direction, -Vector2.right );
		} 

		return result;
	}
}

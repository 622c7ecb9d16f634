/*
 * Moves a sprite around a centre point on a circle, with a phase state machine that Update
 * dispatches on each frame. startMoveRoundStandby sets the centre, target angle and starting
 * values, then spins the sprite toward the target while it fades in, shrinks and draws its circle
 * inward. startMoveRoundup then shrinks the radius to zero from whatever basePos, ang and _r the
 * standby phase left behind, so it should follow that phase. IsFinished reports when the state is
 * back at wait.
 */
using UnityEngine;

namespace Game.Application
{
	public class FactoryIcon : MonoBehaviour
	{
		public enum State{
			wait,
			round_stanby,
			roundup,
			flash
		}

		public State	_state;

		public Vector2	basePos;

		public float	rotation_Speed;
		public float	ang;
		public float	toAngle;
		public float	_r;
		public float	color_a;
		public float	_sclae;

		void Start () {
			_state	= State.wait;
		}

		void Update () {
			switch( _state ){
				case	State.wait		: break;
				case	State.round_stanby		: moveRoundStandby();		break;
				case	State.roundup	: moveRoundup();	break;
				case	State.flash		: moveIconFlash();	break;
			}
		}

		public void startMoveRoundStandby( Vector2 lookPos , float startAng ){
			basePos	= lookPos;
			toAngle	= startAng;

			// The angle starts 3π (about 9.42 rad) below the target, so the sprite sweeps one and
			// a half turns before it stops.
			ang		= startAng - Mathf.PI * 3.0f;
			color_a	= 0.0f;
			_sclae	= 2.0f;

			rotation_Speed = 5.0f;
			_r = 6.0f;

			_state	= State.round_stanby;
		}

		void moveRoundStandby(){
			Color	c = GetComponent<SpriteRenderer>().color;
			// Alpha rises by 0.5 per second, so the sprite is fully opaque after 2 seconds.
			color_a += Time.deltaTime / 2.0f;
			color_a = Mathf.Clamp01( color_a );
			c.a = color_a;
			GetComponent<SpriteRenderer>().color = c;

			// Scale falls from 2 to 1 in 1.5 seconds and then stays at 1.
			_sclae -= Time.deltaTime / 1.5f;
			if( _sclae < 1.0f ){	_sclae = 1.0f;	}
			else if( _sclae > 3.0f ){	_sclae = 3.0f;	}

			transform.localScale = Vector2.one * _sclae;

			// The radius goes from 6 down to its floor of 2.5 in 0.875 seconds.
			_r -= Time.deltaTime * 4.0f;
			if( _r < 2.5f ){
				_r = 2.5f;
			}

			if( ang < toAngle ){
				// Speed equals the remaining angle, clamped to 1 to 5 rad/s, so the spin eases
				// out; with 0.5 rad left the speed is 1.
				rotation_Speed = toAngle - ang;
				if( rotation_Speed < 1.0f ){	rotation_Speed = 1.0f;	}
				else if( rotation_Speed > 5.0f ){	rotation_Speed = 5.0f;	}
			}
			else {
				rotation_Speed = 0.0f;
				// The position below is still written on this frame, using the unchanged angle.
				_state = State.wait;
			}
			ang += Time.deltaTime * rotation_Speed;

			// 位置反映
			Vector3	pos = basePos;
			// Using sin for x and cos for y puts angle 0 straight above basePos, and a growing
			// angle moves clockwise.
			pos.x += Mathf.Sin( ang ) * _r;
			pos.y += Mathf.Cos( ang ) * _r;

			transform.localPosition = pos;
		}

		public void startMoveRoundup(){
			_state = State.roundup;
		}

		void moveRoundup(){
			// From the standby radius of 2.5, the radius reaches zero in 0.5 seconds, which leaves
			// the sprite on basePos.
			_r -= Time.deltaTime * 5.0f;

			if( _r < 0.0f ){
				_r = 0.0f;
				_state = State.wait;
			}


			// 位置反映
			Vector3	pos = basePos;
			pos.x += Mathf.Sin( ang ) * _r;
			pos.y += Mathf.Cos( ang ) * _r;

			transform.localPosition = pos;

		}

		public void startMoveIconFlash(){
			_state = State.flash;
		}

		void moveIconFlash(){
		}
		
		/// <summary>
		/// Start sets wait, so this is also true before any movement has begun.
		/// </summary>
		public bool	IsFinished(){
			return _state == State.wait;
		}
	}
}

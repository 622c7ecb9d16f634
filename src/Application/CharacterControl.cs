/*
 * On a tap, finds and caches the first child with a SkeletonAnimation and plays a random attack
 * once. It also plays the attack voice for the id given to SetCharacterID. After an attack or
 * Skill completes, the model returns to a looping Idle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Spine;
using Spine.Unity;
using Game.Application.Utility;

namespace Game.Application
{
	public class CharacterControl : MonoBehaviour {

		private SkeletonAnimation skeletonAnimation;
		private int _id;
		string [] attack = {"Attack1", "Attack2", "Attack3"};

		void Start () {
			skeletonAnimation = null;
		}

		public void onClickCharacter()
		{
			// The search repeats on each click until found; the Complete handler is attached only
			// once, on the first success.
			if (this.skeletonAnimation == null)
			{
				// GetComponentInChildren returns this object's own transform first, so the loop
				// walks direct children only.
				var trans = this.GetComponentInChildren<Transform> ();
				if (trans.childCount > 0)
				{
					foreach (Transform item in trans)
					{
						this.skeletonAnimation = item.GetComponent<SkeletonAnimation>();
						if (this.skeletonAnimation != null)
						{
							this.skeletonAnimation.state.Complete += ThrowComplete;
							break;
						}
					}
				}
			}
			if (this.skeletonAnimation != null)
			{
				// The integer upper bound is exclusive, giving 0 to 2.
				var num = UnityEngine.Random.Range(0, this.attack.Length);
				this.skeletonAnimation.state.SetAnimation (0, this.attack[num], false);
			}
			// The voice plays even when no skeleton exists; _id is 0 if never set.
			Main.AudioManager.PlayVoice(VoiceSelector.getAttackVoiceName(this._id), 0);
		}

		void ThrowComplete(TrackEntry trackEntry){
			if (trackEntry.Animation.Name == "Attack1" || trackEntry.Animation.Name == "Attack2" || trackEntry.Animation.Name == "Attack3" || trackEntry.Animation.Name == "Skill") {
				skeletonAnimation.state.SetAnimation (0, "Idle", true);
			}
		}

		public void SetCharacterID(int id)
		{
			this._id = id;
		}
	}
}

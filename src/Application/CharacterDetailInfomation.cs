/*
 * Hosts at most one detail entity. The start method replaces any existing entity with a fresh
 * prefab instance and hands it the unit. Update polls the entity and destroys it once it reports
 * finished; isFinished reports whether none remains.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Application{
	public class CharacterDetailInfomation : MonoBehaviour {
		private GameObject chInfoEntity;

		void Update(){
			if (chInfoEntity != null) {
				if (chInfoEntity.GetComponent<CharacterDetailInfomationEntity> ().isFineshed ()) {
					Destroy (chInfoEntity.gameObject);
					chInfoEntity = null;

					// Destroying the entity is followed by unloading unused assets and forcing a
					// collection, here and on replacement.
					Resources.UnloadUnusedAssets();
					global::System.GC.Collect();
				}
			}
		}

		public void startCharacterDetailInfomation(UnitData unitData){
			// Null or non-playable units are ignored and leave any current entity in place.
			if (unitData == null) {
				return;
			}

			if (unitData.CharacterType != Common.CharacterType.Playable) {
				return;
			}

			if (chInfoEntity != null) {
				Destroy (chInfoEntity.gameObject);
				chInfoEntity = null;

				Resources.UnloadUnusedAssets();
				global::System.GC.Collect();
			}

			GameObject prefab = (GameObject)Resources.Load("Prefabs/UI/CharacterDetailInfomation/CharacterDetailInfomationEntity");
			chInfoEntity = (GameObject)Instantiate(prefab);
			chInfoEntity.transform.SetParent(this.transform, false);

			chInfoEntity.GetComponent<CharacterDetailInfomationEntity>().startCharacterDetailInfomationMenu(unitData);
		}

		public bool isFinished(){
			return chInfoEntity == null;
		}

	}
}

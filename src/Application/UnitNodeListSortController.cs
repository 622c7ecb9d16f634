/*
 * Keeps one of fourteen unit-list orderings, applies it to whichever list view the component is
 * wired to, and shows the ordering's name in a label. Awake sets the starting ordering. OnEnable
 * reapplies the stored ordering each time the component becomes active, and OnPushSortButton steps
 * to the next ordering in enum order, wrapping to the first, before applying it. When
 * ScrollViewController is assigned it sorts its own nodes; otherwise the GameObjects in
 * SelectMenu.unitNodeList are sorted and SortUnitList moves their transforms to match. The
 * sortType field is the only shared state, so a chosen ordering survives being disabled and
 * re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// ユニットリストをソートするクラス
	/// </summary>
	public class UnitNodeListSortController : MonoBehaviour {
		/// <summary>
		/// Declaration order is the cycle the sort button steps through: each key comes descending
		/// first, then ascending, and OnPushSortButton moves through them by incrementing the
		/// numeric value. Inserting or reordering members changes that cycle and the wrap point.
		/// </summary>
		private enum SortType{
			RarityDescendingOrder,
			RarityAscendingOrder,
			AtkDescendingOrder,
			AtkAscendingOrder,
			BoostDescendingOrder,
			BoostAscendingOrder,
            PureBoostDescendingOrder,
            PureBoostAscendingOrder,
            ArtifactRarityDescendingOrder,
            ArtifactRarityAscendingOrder,
            ArtifactBoostDescendingOrder,
            ArtifactBoostAscendingOrder,
            ArtifactLevelDescendingOrder,
            ArtifactLevelAscendingOrder,
            /// <summary>
            /// Sentinel equal to the number of real orderings (14). Neither switch has a case for
            /// it, and OnPushSortButton resets sortType to 0 when it reaches this value, so it is
            /// never applied.
            /// </summary>
            Max
		}
		/// <summary>
		/// ソート方式のラベル
		/// </summary>
		[SerializeField]
		private Text SortText;
		/// <summary>
		/// ユニットリストのスクロールビューコントローラー
		/// </summary>
		[SerializeField]
		private UnitNodeListScrollViewController ScrollViewController;
		/// <summary>
		/// ユニットリストを持つセレクトメニュー
		/// </summary>
		[SerializeField]
		private UnitSelectMenuBase SelectMenu;

		/// <summary>
		/// ソート方式
		/// </summary>
		private SortType sortType;

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake() {
			// Awake runs before the first OnEnable, so the first activation sorts by rarity
			// descending. This is not repeated on later enables, so they keep whatever ordering
			// the button last selected.
			sortType = SortType.RarityDescendingOrder;
		}

		/// <summary>
		/// イネーブル時
		/// </summary>
		void OnEnable() {
			// Reapplies the stored ordering on every enable, so the list is re-sorted by the
			// current ordering whenever the object becomes active again, not only when the button
			// is pressed.
			switch(sortType){
			case SortType.RarityDescendingOrder:
				// The scroll view takes priority: if it is assigned, SelectMenu is ignored even
				// when it is also set. If neither is assigned, only the label below changes.
				if(ScrollViewController != null){
					// The comparison method itself is handed to the scroll view, which orders its
					// own nodes; this class holds no list of its own in that case.
					ScrollViewController.Sort(UnitNodeSortMethod.CompareByRarityDescendingOrder);
				}else if(SelectMenu != null){
					// List<T>.Sort is not a stable sort, so nodes that compare equal under the
					// chosen key may change places relative to each other from one sort to the
					// next.
					SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByRarityDescendingOrder);
					// Sorting the list only reorders the references it holds; SortUnitList then
					// moves the GameObjects in the hierarchy so the on-screen order follows the
					// list.
					SortUnitList();
				}
				// SortText has no null check, so it must be assigned. The label is written after
				// the sort, whichever target was sorted and even if neither was.
				SortText.text = "レアリティ降順";
				break;
			case SortType.RarityAscendingOrder:
				if(ScrollViewController != null){
					ScrollViewController.Sort(UnitNodeSortMethod.CompareByRarityAscendingOrder);
				}else if(SelectMenu != null){
					SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByRarityAscendingOrder);
					SortUnitList();
				}
				SortText.text = "レアリティ昇順";
				break;
			case SortType.AtkDescendingOrder:
				if(ScrollViewController != null){
					ScrollViewController.Sort(UnitNodeSortMethod.CompareByAtkDescendingOrder);
				}else if(SelectMenu != null){
					SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByAtkDescendingOrder);
					SortUnitList();
				}
				SortText.text = "攻撃力降順";
				break;
			case SortType.AtkAscendingOrder:
				if(ScrollViewController != null){
					ScrollViewController.Sort(UnitNodeSortMethod.CompareByAtkAscendingOrder);
				}else if(SelectMenu != null){
					SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByAtkAscendingOrder);
					SortUnitList();
				}
				SortText.text = "攻撃力昇順";
				break;
			case SortType.BoostDescendingOrder:
				if(ScrollViewController != null){
					ScrollViewController.Sort(UnitNodeSortMethod.CompareByBoostDescendingOrder);
				}else if(SelectMenu != null){
					SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByBoostDescendingOrder);
					SortUnitList();
				}
				SortText.text = "キャラクターのブースト率降順";
				break;
			case SortType.BoostAscendingOrder:
				if(ScrollViewController != null){
					ScrollViewController.Sort(UnitNodeSortMethod.CompareByBoostAscendingOrder);
				}else if(SelectMenu != null){
					SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByBoostAscendingOrder);
					SortUnitList();
				}
				SortText.text = "キャラクターのブースト率昇順";
				break;
            // The PureBoost pair uses its own comparison methods, separate from the Boost pair
            // above; apart from those and the label, the branch has the same shape as every other
            // case.
            case SortType.PureBoostDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByPureBoostDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByPureBoostDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "キャラクターの強化値降順";
                break;
            case SortType.PureBoostAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByPureBoostAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByPureBoostAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "キャラクターの強化値昇順";
                break;
            // The six Artifact cases below follow the same pattern as the unit cases; only the
            // comparison method and the label text differ.
            case SortType.ArtifactRarityDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactRarityDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactRarityDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのレアリティ降順";
                break;
            case SortType.ArtifactRarityAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactRarityAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactRarityAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのレアリティ昇順";
                break;
            case SortType.ArtifactBoostDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactBoostDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactBoostDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのブースト率降順";
                break;
            case SortType.ArtifactBoostAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactBoostAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactBoostAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのブースト率昇順";
                break;
            case SortType.ArtifactLevelDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactLevelDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactLevelDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのレベル降順";
                break;
            case SortType.ArtifactLevelAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactLevelAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactLevelAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのレベル昇順";
                break;
            }
		}

		/// <summary>
		/// ソートボタンをおした時に呼ばれる
		/// </summary>
		public void OnPushSortButton(){
			// Steps to the next ordering by its enum value. For example, from AtkAscendingOrder
			// (3) this gives BoostDescendingOrder (4).
			sortType  ++;
            // Wraps around: from ArtifactLevelAscendingOrder (13) the increment gives 14, which
            // equals Max, so sortType is reset to 0, RarityDescendingOrder, and the cycle starts
            // over.
            if ((int)SortType.Max <= (int)sortType)
            {
				sortType = 0;
			}
			// These cases mirror OnEnable's one for one. A new ordering needs a member before Max,
			// a case here and a case in OnEnable. Without a matching case, this switch does
			// nothing: no sort and no label change.
			switch(sortType){
            case SortType.RarityDescendingOrder:
                // Same dispatch as in OnEnable: the scroll view sorts when it is present;
                // otherwise the select menu's list is sorted and its objects are reordered.
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByRarityDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByRarityDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "レアリティ降順";
                break;
            case SortType.RarityAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByRarityAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByRarityAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "レアリティ昇順";
                break;
            case SortType.AtkDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByAtkDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByAtkDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "攻撃力降順";
                break;
            case SortType.AtkAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByAtkAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByAtkAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "攻撃力昇順";
                break;
            case SortType.BoostDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByBoostDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByBoostDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "キャラクターのブースト率降順";
                break;
            case SortType.BoostAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByBoostAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByBoostAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "キャラクターのブースト率昇順";
                break;
            case SortType.PureBoostDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByPureBoostDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByPureBoostDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "キャラクターの強化値降順";
                break;
            case SortType.PureBoostAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByPureBoostAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByPureBoostAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "キャラクターの強化値昇順";
                break;
            case SortType.ArtifactRarityDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactRarityDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactRarityDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのレアリティ降順";
                break;
            case SortType.ArtifactRarityAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactRarityAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactRarityAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのレアリティ昇順";
                break;
            case SortType.ArtifactBoostDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactBoostDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactBoostDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのブースト率降順";
                break;
            case SortType.ArtifactBoostAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactBoostAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactBoostAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのブースト率昇順";
                break;
            case SortType.ArtifactLevelDescendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactLevelDescendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactLevelDescendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのレベル降順";
                break;
            case SortType.ArtifactLevelAscendingOrder:
                if (ScrollViewController != null)
                {
                    ScrollViewController.Sort(UnitNodeSortMethod.CompareByArtifactLevelAscendingOrder);
                }
                else if (SelectMenu != null)
                {
                    SelectMenu.unitNodeList.Sort(UnitNodeSortMethod.CompareByArtifactLevelAscendingOrder);
                    SortUnitList();
                }
                SortText.text = "アミュレットのレベル昇順";
                break;
            }
		}

        /// <summary>
		/// ユニットリストの順にオブジェクトを並び変える
		/// </summary>
		void SortUnitList(){
			// A null list leaves the hierarchy untouched. SelectMenu itself is not checked here,
			// so both callers invoke this only inside the branch where SelectMenu is non-null.
			if(SelectMenu.unitNodeList != null){
				// Placing element i at sibling index i, walking upward, yields the list order. For
				// example, children A,B,C with list [C,A,B] become C,A,B after i=0, and steps 1
				// and 2 leave A and B where they already are.
				for(int i = 0; i < SelectMenu.unitNodeList.Count; i ++){
					SelectMenu.unitNodeList[i].transform.SetSiblingIndex(i);
				}
			}
		}
	}
}

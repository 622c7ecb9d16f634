/*
 * Builds and maintains UnitNode objects under this transform from the registry's unit list.
 * Initialize must run first, because it stores the display mode and selection callback that every
 * created node receives. A list is built either synchronously or by a coroutine started through
 * GlobalCoroutine that yields between batches. In both cases units are filtered by excluded UIDs
 * and character types, ordered by rarity descending, and that order is mirrored into the sibling
 * order. Other methods append nodes matching a character ID, build an evolution material list,
 * remove one node by UID, clear all nodes, or re-sort with a caller's comparison. unitNodeList is
 * the shared state, and null means no list exists.
 */
using UnityEngine;
using Game.System.Utility;
using Game.Application.Common;
using Game.Application.Utility;

using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.Application
{
    public class UnitNodeListScrollViewController : MonoBehaviour
    {
        //===================================================================================
        #region // フィールド
        //===================================================================================
        [SerializeField]
        private GameObject contentBase = null;

        /// <summary>
        /// Holds the node objects in display order; each build replaces it, and ClearUnitList sets
        /// it to null, which pending coroutines check after each yield.
        /// </summary>
        private List<GameObject> unitNodeList;
        private UnitNode.DispMode dispMode;
        /// <summary>
        /// Passed to every created node; stays null until Initialize.
        /// </summary>
        private Action<UnitNode, UnitData> onSelected = null;
        #endregion


        //===================================================================================
        #region // メソッド
        //===================================================================================
        public void Initialize(UnitNode.DispMode dispMode, Action<UnitNode, UnitData> onSelected)
        {
            this.dispMode = dispMode;
            this.onSelected = onSelected;
        }
        /// <summary>
        /// Replaces the list reference without destroying earlier nodes, so nodes from a previous
        /// build stay as children unless ClearUnitList ran first.
        /// </summary>
        public void CreateUnitList(
            List<UnitData> ngUnitList = null,
            List<CharacterType> ngCharacterType = null,
            bool useLock = false
        )
        {
            unitNodeList = new List<GameObject>();

            foreach (UnitData unit in Main.Registry.UnitData.UnitList)
            {
                // Skips units whose UID is in ngUnitList, then units of an excluded character
                // type; a null filter excludes nothing.
                if (CheckNgUnit(unit, ngUnitList) == true) { continue; }
                if (CheckNgCharacterType(unit, ngCharacterType) == true) { continue; }

                // 新しいユニット画像を生成する.
                var node = Instantiate(contentBase);
                node.transform.SetParent(transform, false);
                node.GetComponent<UnitNode>().Initialize(unit, dispMode, useLock, onSelected);
                unitNodeList.Add(node);
            }
            // The list was just created, so this test always passes here.
            if (unitNodeList != null)
            {
                unitNodeList.Sort(UnitNodeSortMethod.CompareByRarityDescendingOrder);
            }
            // Applies the rarity order to the hierarchy so the view matches the list.
            SortUnitList();
        }

        public void StartUnitListCoroutine(
            List<UnitData> ngUnitList = null,
            List<CharacterType> ngCharacterType = null,
            bool useLock = false,
            Action onCreated = null
        )
        {
            GlobalCoroutine.Go(CreateUnitListCoroutine(ngUnitList, ngCharacterType, useLock, onCreated));
        }
        private IEnumerator CreateUnitListCoroutine(
            List<UnitData> ngUnitList = null,
            List<CharacterType> ngCharacterType = null,
            bool useLock = false,
            Action onCreated = null
        )
        {
            // The local copy remembers which list this run owns, so the check after a yield can
            // tell whether it was replaced.
            List<GameObject> list = unitNodeList = new List<GameObject>();

            int loopCounter = 0;
            foreach (UnitData unit in Main.Registry.UnitData.UnitList)
            {
                if (CheckNgUnit(unit, ngUnitList) == true) { continue; }
                if (CheckNgCharacterType(unit, ngCharacterType) == true) { continue; }

                // 新しいユニット画像を生成する.
                var node = Instantiate(contentBase);
                node.transform.SetParent(transform, false);
                node.GetComponent<UnitNode>().Initialize(unit, dispMode, useLock, onSelected);
                unitNodeList.Add(node);

                // Yields after every 5 nodes to spread instantiation across frames, e.g. 12 nodes
                // take three frames. A list cleared or rebuilt meanwhile ends this build, without
                // onCreated.
                if (++loopCounter >= 5)
                {
                    loopCounter = 0;
                    yield return null;
                    if (unitNodeList != list) { yield break; }
                }
            }

            if (unitNodeList != null)
            {
                unitNodeList.Sort(UnitNodeSortMethod.CompareByRarityDescendingOrder);
           }

            SortUnitList();

            // Reached only when this run finished building and sorting its own list.
            if (onCreated != null)
            {
                onCreated();
            }
        }

        // IDを検索して指定したIDと等しいUnitDataをunitNodeListへ追加(非同期処理)
        // idに存在しないIDを与えるとAdd不可能
        public void StartAddUnitListSameID(int id, List<UnitData> ngUnitList = null, Action onCreated = null)
        {
            GlobalCoroutine.Go(AddUnitListSameID(id, ngUnitList, onCreated));
        }
        /// <summary>
        /// Added nodes are always created with the lock flag set and are neither sorted nor
        /// reindexed, so they appear after the existing nodes.
        /// </summary>
        public IEnumerator AddUnitListSameID(int id, List<UnitData> ngUnitList = null, Action onCreated = null)
        {

            // Nothing is added when no list has been built or after ClearUnitList, even one run
            // between frames, but onCreated still runs.
            if (unitNodeList != null)
            {
                int loopCounter = 0;
                foreach (UnitData unit in Main.Registry.UnitData.UnitList)
                {
                    // Matches the character ID, not the UID; e.g. id 12 adds a node for every
                    // registry unit with ID 12 that ngUnitList does not exclude.
                    if (CheckSameID(unit, id) != true) { continue; }
                    if (CheckNgUnit(unit, ngUnitList) == true) { continue; }

                    // 新しいユニット画像を生成する.
                    var node = Instantiate(contentBase);
                    node.transform.SetParent(transform, false);
                    node.GetComponent<UnitNode>().Initialize(unit, dispMode, true, onSelected);
                    unitNodeList.Add(node);

                    if (++loopCounter >= 5)
                    {
                        loopCounter = 0;
                        yield return null;
                        // Only a null list stops the loop; a list rebuilt meanwhile receives the
                        // remaining nodes.
                        if (unitNodeList == null) { break; }
                    }
                }
            }

            if (onCreated != null)
            {
                onCreated();
            }
        }

        ///<summary>指定したユニットに対しての、進化用素材となるユニットデータをリストに格納する</summary>
        public void CreateEvolutionMaterialUnitToList(UnitData targetUnit)
        {
            // Keeps evolution material units whose rarity is not below the target's, without
            // sorting or reindexing and with the lock flag off.
            unitNodeList = new List<GameObject>();

            foreach (UnitData unit in Main.Registry.UnitData.UnitList)
            {
                if (unit.CharacterType != CharacterType.EvolutionMaterial) { continue; }
                if (unit.Rarity < targetUnit.Rarity) { continue; }

                // 新しいユニット画像を生成する.
                var node = Instantiate(contentBase);
                node.transform.SetParent(transform, false);
                node.GetComponent<UnitNode>().Initialize(unit, dispMode, false, onSelected);
                unitNodeList.Add(node);
            }
        }

        /// <summary>一致したuidのユニット削除</summary>
        public void DeleteUnitList(int uid)
        {
            // Needs a built list; removing inside the loop works only because break ends the
            // enumeration at once, so at most the first matching node is removed.
            foreach (GameObject node in unitNodeList)
            {
                if (uid == node.GetComponent<UnitNode>().GetUnitData().UID)
                {
                    // Destroy is deferred to the end of the frame, so detaching first takes the
                    // node out of the hierarchy immediately.
                    node.transform.SetParent(null);
                    unitNodeList.Remove(node);
                    Destroy(node.gameObject);
                    break;
                }
            }
        }

        public void ClearUnitList() 
        {
            if(unitNodeList != null)
            {
                // Detaches every child of this transform, listed or not, so the view empties
                // before the deferred Destroy calls run.
                transform.DetachChildren();

                foreach (GameObject node in unitNodeList)
                {
                    Destroy(node.gameObject);
                }
                unitNodeList.Clear();
                // Null marks that no list exists, which the build coroutine, Sort and
                // AddUnitListSameID test for.
                unitNodeList = null;
            }
        }

        /// <summary>
        /// Re-sorts with the caller's comparison and reorders siblings to match; does nothing
        /// without a list.
        /// </summary>
        public void Sort(Comparison<GameObject> comparison)
        {
            if (unitNodeList != null)
            {
                unitNodeList.Sort(comparison);
                SortUnitList();
            }
        }
        #endregion

        //===================================================================================
        #region // プライベートメソッド
        //===================================================================================
        private void SortUnitList()
        {
            // Sets sibling index i for item i, e.g. list [C, A, B] makes C the first child; this
            // assumes each node is a child of this transform.
            for (int i = 0; i < unitNodeList.Count; ++i)
            {
                unitNodeList[i].transform.SetSiblingIndex(i);
            }
        }

        private bool CheckNgUnit(UnitData checkUnit, List<UnitData> ngUnitList = null)
        {
            if (ngUnitList == null)
            {
                return false;
            }

            for (int i = 0; i < ngUnitList.Count; ++i)
            {
                // Exclusion compares UIDs with a linear scan over the list.
                if (checkUnit.UID == ngUnitList[i].UID)
                {
                    return true;
                }
            }

            return false;
        }

        private bool CheckNgCharacterType(UnitData checkUnit, List<CharacterType> ngCharacterTypeList)
        {
            if (ngCharacterTypeList == null)
            {
                return false;
            }

            for (int i = 0; i < ngCharacterTypeList.Count; ++i)
            {
                if (checkUnit.CharacterType == ngCharacterTypeList[i])
                {
                    return true;
                }
            }

            return false;
        }

        private bool CheckSameID(UnitData checkUnit, int id)
		{
            if (checkUnit.ID == id) {
                return true;
            }

            return false;
        }
        #endregion
    }
}

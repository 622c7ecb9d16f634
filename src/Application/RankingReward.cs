// RankingReward.cs
// ランキング報酬のユニット

using Game.Application.Common;
using Game.Application.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
    /// <summary>
    /// ランキングの報酬ユニット
    /// </summary>
    public class RankingReward : MonoBehaviour
    {
        [SerializeField]
        Text ItemName;			// アイテム名
        [SerializeField]
        Image RewardIcon;		// キャラのアイコンかファイル名からのアイコン
        [SerializeField]
        Image RewardIconFrame;		// フレームのファイル名から直書き
        [SerializeField]
        Image RewardIconAttribution;	// 属性アイコン
        /// <summary>
        /// 報酬の初期化
        /// </summary>
        /// <param name="itemData">報酬アイテムデータ</param>
        public void Initialize(JsonRankingRewardItem itemData)
        {
            // 今のところダイヤのみのマスターデータが用意されていないため直書き
            if (itemData.i == "diamond")
            {
                // For diamond, n is the count shown after the name, and a fixed sprite path is
                // loaded.
                ItemName.text = "ダイヤモンド×" + itemData.n;
                RewardIcon.sprite = Main.LoadManager.Load<Sprite>("_DesignAct/cmn_icon_jewel_big");
                // Frame and attribute icons are switched off here; the branches for characters set
                // them on again where they apply.
                RewardIconFrame.enabled = false;
                RewardIconAttribution.enabled = false;
            }
            else
            {
                // MasterText.textにパスを渡して報酬名を取得
                ItemName.text = "「" + Main.TextManager.GetText(itemData.i) + "」×" + itemData.n;

                // 名前からイメージを取得するため該当キャラを探す
                var table = Main.MasterDataManager.GetCharacterMasterDataTable();
                // Any other id serves both as a text key for the name and as a char_text_id in the
                // character master table. The first row whose char_text_id equals it supplies the
                // images.
                CharacterMasterData getChara = null;
                foreach (var item in table.Get())
                {
                    if (itemData.i == item.char_text_id)
                    {
                        getChara = item;
                        break;
                    }
                }

                // With no matching row, only the name changes; the icon, frame and attribute
                // images keep whatever they showed before.
                if (getChara != null)
                {
                    // 芋づる式で画像のパスを取得
                    switch (getChara.char_type)
                    {
                        // Playable characters use their id for the icon, their rarity for the
                        // frame and their attribute for the attribute badge.
                        case CharacterType.Playable:
                            {
                                // プレイアブル
                                RewardIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePathForPlayable(getChara.char_id));
                                RewardIconFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(getChara.char_rarity));
                                RewardIconFrame.enabled = true;
                                RewardIconAttribution.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetAttributionImagePath(getChara.char_attr));
                                RewardIconAttribution.enabled = true;
                            }
                            break;
                        // Artifacts and artifact materials choose the icon and frame by rarity
                        // alone and hide the attribute badge; both cases load the same paths.
                        case CharacterType.Artifact:
                            {
                                // アプリックアイテム系
                                RewardIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePathForArtifactCharacter(getChara.char_rarity));
                                RewardIconFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(getChara.char_rarity));
                                RewardIconFrame.enabled = true;
                                RewardIconAttribution.enabled = false;
                            }
                            break;
                        case CharacterType.ArtifactMaterial:
                            {
                                // アプリック素材系
                                RewardIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePathForArtifactCharacter(getChara.char_rarity));
                                RewardIconFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(getChara.char_rarity));
                                RewardIconFrame.enabled = true;
                                RewardIconAttribution.enabled = false;
                            }
                            break;
                        // Character materials choose the icon by rarity and attribute, and they
                        // also show the attribute badge.
                        case CharacterType.CharacterMaterial:
                            {
                                // キャラ素材系
                                RewardIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePathForCharacterMaterial(getChara.char_rarity, getChara.char_attr));
                                RewardIconFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(getChara.char_rarity));
                                RewardIconFrame.enabled = true;
                                RewardIconAttribution.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetAttributionImagePath(getChara.char_attr));
                                RewardIconAttribution.enabled = true;
                            }
                            break;
                        // Evolution materials use rarity for both icon and frame, with no
                        // attribute badge.
                        case CharacterType.EvolutionMaterial:
                            {
                                // 突破素材系
                                RewardIcon.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitIconImagePathForEvolutionMaterial(getChara.char_rarity));
                                RewardIconFrame.sprite = Main.LoadManager.Load<Sprite>(PathGenerator.GetUnitFrameImagePath(getChara.char_rarity));
                                RewardIconFrame.enabled = true;
                                RewardIconAttribution.enabled = false;
                            }
                            break;
                        // Any other type leaves all three images unchanged.
                        default:
                            {
                                // 異常
                            }
                            break;
                    }
                }
            }
        }
    }
}

/*
 * Shows a number with a unit text beside it and shifts the number left by an amount that grows
 * with the unit's length. Awake records the number's starting anchored position, and each
 * SetNumber measures from that base, so repeated calls do not add up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application.UI
{
    public class NumberTextController : MonoBehaviour
    {
        [SerializeField]
        private Text NumText;


        [SerializeField]
        private Text NumUnitText;


        [SerializeField]
        private int TextOffset;



        // ---------------------------------------
        // Privateメンバ変数
        // ---------------------------------------

        private Vector3 baseNumTextPos;


        // ---------------------------------------
        // Privateメソッド
        // ---------------------------------------
        private void Awake()
        {
            // Must run before SetNumber; until then the base is the zero vector.
            this.baseNumTextPos = this.NumText.rectTransform.anchoredPosition;

        }//Awake()



        // ---------------------------------------
        // Publicメソッド
        // ---------------------------------------
        public void SetNumber( string num, string numUnit )
        {
            this.NumText.text = num;
            this.NumUnitText.text = numUnit;

            // The offset is Length × TextOffset, or (Length − 0.5) × TextOffset when the unit
            // contains ∞. For example, TextOffset 20 gives 60 for a three-character unit and 50
            // for a three-character unit containing ∞.
            var offset = (numUnit.Contains( "∞" )) ? ( numUnit.Length - 0.5f ) * this.TextOffset : numUnit.Length * this.TextOffset;
            this.NumText.rectTransform.anchoredPosition = new Vector3( this.baseNumTextPos.x - offset, this.baseNumTextPos.y, this.baseNumTextPos.z );

        }//SetNumber()

    }//class NumberTextController


}//namespace

/*
 * Shows an on/off setting as two images by swapping two colors. On gives the on image OnColor and
 * the off image OffColor, and off swaps them, so the highlighted image matches the current
 * setting.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
    public class SettingsMenuButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject OnButton;
        [SerializeField]
        private GameObject OffButton;

        [SerializeField]
        private Color OnColor;
        [SerializeField]
        private Color OffColor;

        /// <summary>
        /// Set only through TurnON and TurnOFF, each of which repaints both images right away.
        /// </summary>
        private bool isON;

        public void TurnON()
        {
            this.isON = true;
            this.UpdateActive();
        }

        public void TurnOFF()
        {
            this.isON = false;
            this.UpdateActive();
        }

        private void UpdateActive()
        {
            if (isON)
            {
                this.OnButton.GetComponent<Image>().color = this.OnColor;
                this.OffButton.GetComponent<Image>().color = this.OffColor;
            }
            else
            {
                this.OnButton.GetComponent<Image>().color = this.OffColor;
                this.OffButton.GetComponent<Image>().color = this.OnColor;
            }
        }
    }
}

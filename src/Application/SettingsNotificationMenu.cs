/*
 * Handles the push notification setting buttons. The display starts on, and each press updates the
 * on/off display and passes the new setting to SetPushNotification.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Application
{
    public class SettingsNotificationMenu : MonoBehaviour
    {
        [SerializeField]
        private SettingsMenuButton NotificationButton;

        void Start()
        {
            this.NotificationButton.TurnON();
        }

        public void OnPushNotificationOnButton()
        {
            this.NotificationButton.TurnON();
            SetPushNotification(true);
        }

        public void OnPushNotificationOffButton()
        {
            this.NotificationButton.TurnOFF();
            SetPushNotification(false);
        }

        private void SetPushNotification(bool isEnable)
        {
        }
    }
}

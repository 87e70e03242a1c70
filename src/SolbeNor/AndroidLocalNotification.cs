using Android;
using Android.OS;
using Android.App;
using Android.Graphics.Drawables;
using Android.Media;
using Telladex.Core.Utils;

namespace SolbeNor
{
    /// <summary>
    /// Only COOK_HINT notifications reach the user, through CookService.ErrorNotification.
    /// </summary>
    public sealed class AndroidLocalNotification : ILocalNotification
    {
        /// <summary>
        /// For cook hint/error production there has to be an instance.
        /// This is the field for this instance.
        /// </summary>
        public CookService CookService;

        /// <summary>
        /// Static singleton instance, accessed by AndroidLocalNotification.Instance
        /// </summary>
        static AndroidLocalNotification _instance = new AndroidLocalNotification();

        private AndroidLocalNotification()
        {
        }

        /// <summary>
        /// The only one instance
        /// </summary>
        public static AndroidLocalNotification Instance { get { return _instance; } }

        public void Notify(LocalNotification.NotificationType t, int seconds, string text)
        {
            // Nothing is shown until CookService has been assigned.
            if (this.CookService != null)
            {
                if (t == LocalNotification.NotificationType.COOK_HINT)
                {
                    this.CookService.ErrorNotification(text);
                }
            }
        }

        public void Notify(LocalNotification.NotificationType t, int seconds, string text, string soundPath)
        {
            if (this.CookService != null)
            {
                if (t == LocalNotification.NotificationType.COOK_HINT)
                {
                    this.CookService.ErrorNotification(text);
                }
            }
        }

        public void CancelAll()
        {

        }

    }
}

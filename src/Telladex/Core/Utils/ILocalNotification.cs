/*
 * Schedules local notifications of a given type after a number of seconds, optionally with a sound
 * path.
 */
namespace Telladex.Core.Utils
{
    public interface ILocalNotification
    {
        void Notify(LocalNotification.NotificationType t, int seconds, string text);
        void Notify(LocalNotification.NotificationType t, int seconds, string text, string soundPath);
        void CancelAll();
    }
}

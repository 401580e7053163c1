/*
 * Declares creating and deleting local notifications, a separate create and delete pair for
 * lullaby notifications, and a test notification built from a message.
 */
namespace ZenvaNo.SaveTheDate
{
    public interface ILocalNotifications
    {
        void CreateNotification(LocalNotification notification);
        void DeleteNotification(LocalNotification notification);
        void CreateTestNotification(string msg);

        void CreateLullabyNotification(LocalNotification notification);
        void DeleteLullabyNotification(LocalNotification notification);
    }

}

namespace SchoolApp.Synchronization
{
    /// <summary>
    /// Интерфейс отменяющий подписку на сообщения MessagingCenter
    /// </summary>
    public interface IMessagingCenterSubscribtion
    {
        /// <summary>
        /// Отменяет подписку на сообщения MessagingCenter
        /// </summary>
        void Unsubscribe();
    }
}

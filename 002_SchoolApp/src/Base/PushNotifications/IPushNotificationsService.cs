using Microsoft.AppCenter.Push;

namespace SchoolApp.Base.PushNotifications
{
    public interface IPushNotificationsService
    {
        /// <summary>
        /// Metoda koja će biti pozvana okidanjem eventa iz odabranog push servisa. Potrebno je pretplatiti ovu metodu na event koji šalje notifikacije za ciljnu platformu. Konkretna instanca klase koja implementira ovo sučelje treba sadržavati uređaj koji izvodi aplikaciju.
        /// </summary>
        void PushNotificationReceived(object sender, PushNotificationReceivedEventArgs e);

        /// <summary>
        /// Metoda koja će biti pozvana prilikom inicijalizacije aplikacije. 
        /// </summary>
        PushNotificationSubscription Subscribe(IPushNotificationHandler handler);

        /// <summary>
        /// Takes the subscription returned by Subscribe, so keep it to detach the handler later.
        /// </summary>
        void Unsubscribe(PushNotificationSubscription subscription);

        void Configure(PushNotificationsServiceConfiguration configuration);
    }
}

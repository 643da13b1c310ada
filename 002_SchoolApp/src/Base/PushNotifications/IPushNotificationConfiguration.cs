using SchoolApp.Shared;
using SchoolApp.Base.PushNotifications.Messages;

namespace SchoolApp.Base.PushNotifications
{
    /// <summary>
    /// Interfejs koji je potrebno implementirati kako bi se definirala konfiguracija push notifikacija.
    /// </summary>
    /// <typeparam name="T">Tip notifikacije koja će se slati. Mora biti izvedeno od PushNotificationMessage klase.</typeparam>
    public interface IPushNotificationConfiguration<T> : IPushNotificationConfiguration
            where T : PushNotificationMessage
    {
        /// <summary>
        /// Typed counterpart of MapBase; builds the message as T from the raw notification.
        /// </summary>
        T Map(OSNotification rawNotification);

        /// <summary>
        /// Metoda koja se koristi za inicijalizaciju forme za prikaz obavijesti. Ovdje se deklarira koja se forma koristi, koje propertyje je potrebno inicijalizirati i postaviti frontend navigaciju u odnosu na to za koji se tip podatka p.o. konfigurirala ova instanca.
        /// </summary>
        DelegatePushNotificationHandler<T> Handler();
    }

    /// <summary>
    /// Non-generic base, so configurations for different T can be held and called through one type.
    /// </summary>
    public interface IPushNotificationConfiguration
    {
        /// <summary>
        /// Tip notifikacija za koji se konfigurira ova instanca.
        /// </summary>
        PushNotificationMessageType Type { get; set; }

        /// <summary>
        /// Untyped form of Map for callers that only hold the base interface.
        /// </summary>
        PushNotificationMessage MapBase(OSNotification rawNotification);

        IPushNotificationHandler HandlerBase();
    }
}

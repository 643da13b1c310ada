/*
 * Routes named messages between objects through one shared subscription list guarded by a lock.
 * The static methods forward to the single Instance. Its explicit interface members turn the
 * generic type arguments into Type values and wrap each typed callback in an object-based one.
 * Matching compares the name and the exact generic sender and argument types, with a message that
 * has no arguments stored as a null argument type. A subscriber for Send<Page> therefore does not
 * receive Send<ContentPage>. Each subscriber is held strongly in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp
{
    /// <summary>
    /// The app's messages between view models and managers, sent by name: a subscriber gets every
    /// message of that name whose sender has the type it subscribed with (and, when given, is the
    /// source it named). Subscriptions stay until Unsubscribe.
    /// </summary>
    public interface IMessagingCenter
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Send<TSender>(TSender sender, string message) where TSender : class;
        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;
        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;
        void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
    }

    public class MessagingCenter : IMessagingCenter
    {
        /// <summary>
        /// One subscription: the message name, the sender and argument types it listens for, and
        /// the callback.
        /// </summary>
        private class Subscription
        {
            /// <summary>
            /// Compared by reference when unsubscribing.
            /// </summary>
            public object Subscriber { get; set; }
            public string Message { get; set; }
            public Type SenderType { get; set; }
            /// <summary>
            /// Null for messages without arguments, which keeps the two Send overloads apart.
            /// </summary>
            public Type ArgsType { get; set; }
            /// <summary>
            /// Null accepts any sender. Otherwise only this exact instance is accepted, compared by
            /// reference.
            /// </summary>
            public object Source { get; set; }
            /// <summary>
            /// The wrapper built at subscribe time casts the objects back to the subscribed types.
            /// </summary>
            public Action<object, object> Callback { get; set; }
        }

        /// <summary>
        /// Also serves as the lock object for every read and write of the list.
        /// </summary>
        private readonly List<Subscription> _Subscriptions = new List<Subscription>();

        /// <summary>
        /// Created once with the type, and every static member goes through it.
        /// </summary>
        public static IMessagingCenter Instance { get; } = new MessagingCenter();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Instance.Send(sender, message, args);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Instance.Send(sender, message);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            Instance.Subscribe(subscriber, message, callback, source);
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Instance.Subscribe(subscriber, message, callback, source);
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Instance.Unsubscribe<TSender, TArgs>(subscriber, message);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Instance.Unsubscribe<TSender>(subscriber, message);
        }

        void IMessagingCenter.Send<TSender, TArgs>(TSender sender, string message, TArgs args)
        {
            InnerSend(message, typeof(TSender), typeof(TArgs), sender, args);
        }

        void IMessagingCenter.Send<TSender>(TSender sender, string message)
        {
            InnerSend(message, typeof(TSender), null, sender, null);
        }

        void IMessagingCenter.Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source)
        {
            // These casts match the types InnerSend compares, because it calls only subscriptions
            // whose recorded types equal the sender's type arguments.
            InnerSubscribe(subscriber, message, typeof(TSender), typeof(TArgs), source, (sender, args) => callback((TSender)sender, (TArgs)args));
        }

        void IMessagingCenter.Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source)
        {
            InnerSubscribe(subscriber, message, typeof(TSender), null, source, (sender, args) => callback((TSender)sender));
        }

        void IMessagingCenter.Unsubscribe<TSender, TArgs>(object subscriber, string message)
        {
            InnerUnsubscribe(subscriber, message, typeof(TSender), typeof(TArgs));
        }

        void IMessagingCenter.Unsubscribe<TSender>(object subscriber, string message)
        {
            InnerUnsubscribe(subscriber, message, typeof(TSender), null);
        }

        private void InnerSubscribe(object subscriber, string message, Type senderType, Type argsType, object source, Action<object, object> callback)
        {
            if (subscriber == null)
                throw new ArgumentNullException(nameof(subscriber));
            // Only subscriber and callback are checked. A null message name is stored and then
            // matches only sends with a null name.
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            lock (_Subscriptions)
            {
                // Duplicates are not detected. Subscribing twice with the same values adds two
                // entries, and the callback runs twice per send.
                _Subscriptions.Add(new Subscription { Subscriber = subscriber, Message = message, SenderType = senderType, ArgsType = argsType, Source = source, Callback = callback });
            }
        }

        private void InnerUnsubscribe(object subscriber, string message, Type senderType, Type argsType)
        {
            lock (_Subscriptions)
            {
                // Removes every entry for this subscriber with the same name and types, duplicates
                // included, whatever Source they were given.
                _Subscriptions.RemoveAll(x => x.Subscriber == subscriber && x.Message == message && x.SenderType == senderType && x.ArgsType == argsType);
            }
        }

        /// <summary>
        /// Calls the matching callbacks on the sending thread. The list is copied first, so a
        /// callback may subscribe or unsubscribe.
        /// </summary>
        private void InnerSend(string message, Type senderType, Type argsType, object sender, object args)
        {
            List<Subscription> subscriptions;
            lock (_Subscriptions)
            {
                // Only the name and types are filtered under the lock. The Source check comes
                // afterwards, outside it.
                subscriptions = _Subscriptions.Where(x => x.Message == message && x.SenderType == senderType && x.ArgsType == argsType).ToList();
            }

            foreach (var subscription in subscriptions)
            {
                // A given source must be the same object reference as the sender.
                if (subscription.Source == null || subscription.Source == sender)
                {
                    // An exception from a callback reaches the caller of Send, and the remaining
                    // callbacks are not run.
                    subscription.Callback(sender, args);
                }
            }
        }
    }
}

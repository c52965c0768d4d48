/*
 * Wraps Xamarin.Forms MessagingCenter in typed subscribe, send and unsubscribe methods, grouped by
 * message name, so senders and receivers agree on both the name string and the argument type
 * without repeating the literals. MessagingCenter delivers a message to a handler only if the
 * name, the sender type and the argument type all match. Every call here uses object as the sender
 * type, so a subscriber receives a message from any sender. Each method catches its own exceptions
 * and passes them to ExceptionHandler, so a failed subscribe shows up only as messages never
 * arriving.
 */
using System;
using Xamarin.Forms;

namespace DalleVik
{
    /// <summary>
    /// Centralized message sending and receiving hub.
    /// Loose coupling is established by having the sender and the receiver subscribe to a common topic.
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// The Action signature fixes the type arguments as object and RequestPageArgs, matching
        /// both RequestPageSend overloads. A handler registered with other types would not be
        /// matched.
        /// </summary>
        public static void RequestPageSubscribe(object subscriber, Action<object, RequestPageArgs> action)
        {
            try
            {
                MessagingCenter.Subscribe(subscriber, "RequestPage", action);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Sends a RequestPageArgs that the caller has already built; the overload further down
        /// builds one from a page type and a parameter.
        /// </summary>
        public static void RequestPageSend(object sender, RequestPageArgs args)
        {
            try
            {
                MessagingCenter.Send(sender, "RequestPage", args);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void RequestPageUnsubscribe(object subscriber)
        {
            try
            {
                // The type arguments must repeat the ones used at subscribe time, or the
                // registration is not found and stays in place.
                MessagingCenter.Unsubscribe<object, RequestPageArgs>(subscriber, "RequestPage");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Builds the args from a page type and an optional parameter, which is null by default,
        /// and sends them under the same name as the overload above, so both reach the same
        /// RequestPage subscribers. LoginViewModel uses this form with a page type and no
        /// parameter.
        /// </summary>
        public static void RequestPageSend(object sender, Type type, object parameter = null)
        {
            try
            {
                var args = new RequestPageArgs { Type = type, Parameter = parameter };
                MessagingCenter.Send(sender, "RequestPage", args);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void LoginFinishedSubscribe(object subscriber, Action<object, bool> action)
        {
            try
            {
                MessagingCenter.Subscribe(subscriber, "LoginFinished", action);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Sending when no subscriber is registered does nothing.
        /// </summary>
        public static void LoginFinishedSend(object sender, bool args)
        {
            try
            {
                MessagingCenter.Send(sender, "LoginFinished", args);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void LoginFinishedUnsubscribe(object subscriber)
        {
            try
            {
                MessagingCenter.Unsubscribe<object, bool>(subscriber, "LoginFinished");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void AccountUpdatedSubscribe(object subscriber, Action<object, Account> action)
        {
            try
            {
                MessagingCenter.Subscribe(subscriber, "AccountUpdated", action);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void AccountUpdatedSend(object sender, Account args)
        {
            try
            {
                MessagingCenter.Send(sender, "AccountUpdated", args);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void AccountUpdatedUnsubscribe(object subscriber)
        {
            try
            {
                MessagingCenter.Unsubscribe<object, Account>(subscriber, "AccountUpdated");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// The payload type is DateTime? rather than DateTime, so null can be sent, and a handler
        /// must be registered for DateTime? to receive it.
        /// </summary>
        public static void UpcomingMatchUpdatedSubscribe(object subscriber, Action<object, DateTime?> action)
        {
            try
            {
                MessagingCenter.Subscribe(subscriber, "UpcomingMatchUpdated", action);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void UpcomingMatchUpdatedSend(object sender, DateTime? args)
        {
            try
            {
                // A plain DateTime passed to this method is converted to DateTime? by the
                // parameter type, so it still reaches the handlers registered above.
                MessagingCenter.Send(sender, "UpcomingMatchUpdated", args);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void UpcomingMatchUpdatedUnsubscribe(object subscriber)
        {
            try
            {
                MessagingCenter.Unsubscribe<object, DateTime?>(subscriber, "UpcomingMatchUpdated");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Messages without an argument use the single-type-parameter overloads of MessagingCenter,
        /// and their handlers receive only the sender.
        /// </summary>
        public static void BetLinesChangedSubscribe(object subscriber, Action<object> action)
        {
            try
            {
                MessagingCenter.Subscribe(subscriber, "BetLinesChanged", action);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void BetLinesChangedSend(object sender)
        {
            try
            {
                MessagingCenter.Send(sender, "BetLinesChanged");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void BetLinesChangedUnsubscribe(object subscriber)
        {
            try
            {
                // Uses the one-type-parameter Unsubscribe to match the argument-less subscribe
                // above; the two-type form would not find it.
                MessagingCenter.Unsubscribe<object>(subscriber, "BetLinesChanged");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void BetPlacedSubscribe(object subscriber, Action<object> action)
        {
            try
            {
                MessagingCenter.Subscribe(subscriber, "BetPlaced", action);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void BetPlacedSend(object sender)
        {
            try
            {
                MessagingCenter.Send(sender, "BetPlaced");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void BetPlacedUnsubscribe(object subscriber)
        {
            try
            {
                MessagingCenter.Unsubscribe<object>(subscriber, "BetPlaced");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void ContestSwitchedSubscribe(object subscriber, Action<object> action)
        {
            try
            {
                MessagingCenter.Subscribe(subscriber, "ContestSwitched", action);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void ContestSwitchedSend(object sender)
        {
            try
            {
                // Like BetPlacedSend and BetLinesChangedSend, this carries no payload, so
                // subscribers learn only that the event happened and who sent it.
                MessagingCenter.Send(sender, "ContestSwitched");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public static void ContestSwitchedUnsubscribe(object subscriber)
        {
            try
            {
                // Removes only this subscriber's ContestSwitched handler; its handlers for other
                // message names stay registered.
                MessagingCenter.Unsubscribe<object>(subscriber, "ContestSwitched");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}

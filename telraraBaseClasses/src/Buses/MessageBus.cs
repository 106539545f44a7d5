/*
 * Routes integer message codes to subscriber delegates held in one static table, where each code
 * maps to a multicast delegate that combines its subscribers. Callers subscribe with an Action and
 * keep the returned handle to unsubscribe later. Senders can call the handlers directly, marshal
 * the call to the main window's UI thread, or run the handlers on a thread-pool task. Queries are
 * ordinary messages sent under the QUERY code with an IQuery payload.
 */
using System;
using System.Collections.Generic;
using telrara.Executors;
using System.Windows.Interop;
using System.Windows;
using telrara.Info;

namespace telrara.Buses
{
    public static class MessageBus
    {
        /// <summary>
        /// A code is removed once its last subscriber leaves, so sending to an unused code logs a
        /// warning instead of throwing.
        /// </summary>
        static Dictionary<int, MessageHandleDelegate> _messageHandlers = new Dictionary<int, MessageHandleDelegate>();
        public delegate void MessageHandleDelegate(object args);

        /// <summary>
        /// Sent by a scenario when its end of observation (evacuation start) changes; nothing
        /// subscribes.
        /// </summary>
        public const int END_OF_OBSERVATION_CHANGED = 4107;

        public static void sendMessage(int messageCode)
        {
            sendMessage(messageCode, null);
        }

        /// <summary>
        /// Handlers run synchronously on the caller's thread in subscription order; an exception
        /// from one stops the rest and reaches the caller.
        /// </summary>
        public static void sendMessage(int messageCode, object message)
        {
            if (!_messageHandlers.ContainsKey(messageCode))
            {
                ErrorBus.addError(telrara.Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: unknown messageCode");
                return;
            }

            MessageHandleDelegate handler = _messageHandlers[messageCode];
            if (handler == null)
            {
                ErrorBus.addError(telrara.Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: handler for messageCode " + messageCode.ToString() + " is null");
                return;
            }

            handler(message);
        }

        /// <summary>
        /// Needs the main window stored in ParameterBus under "MainWindow"; without it the message
        /// is dropped silently. From another thread the call is queued with BeginInvoke and this
        /// method runs again on the UI thread, where CheckAccess succeeds and the message is sent;
        /// the caller does not wait.
        /// </summary>
        public static void sendMessageInMainThread(int messageCode, object message)
        {
            Window w = ParameterBus.getParameter<System.Windows.Window>("MainWindow");
            if (w == null)
            {
                return;
            }

            if (!w.Dispatcher.CheckAccess())
            {
                w.Dispatcher.BeginInvoke(new Action<int, object>(sendMessageInMainThread), messageCode, message);
            }
            else
            {
                sendMessage(messageCode, message);
            }
        }

        /// <summary>
        /// The checks run on the caller's thread. The delegate read here is the one that runs, so
        /// subscriptions changed afterwards do not affect this send, and the caller never sees
        /// exceptions thrown by the task.
        /// </summary>
        public static void sendMessageAsync(int messageCode, object message)
        {
            if (!_messageHandlers.ContainsKey(messageCode))
            {
                ErrorBus.addError(telrara.Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: unknown messageCode");
                return;
            }

            MessageHandleDelegate handler = _messageHandlers[messageCode];
            if (handler == null)
            {
                ErrorBus.addError(telrara.Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: handler for messageCode " + messageCode.ToString() + " is null");
                return;
            }

            // The handlers run on a thread-pool thread.
            System.Threading.Tasks.Task.Run(() => handler(message));
        }

        public static void sendQuery(IQuery query)
        {
            sendMessage((int)MessageCode.QUERY, query);
        }

        /// <summary>
        /// Uses the same marshalling as sendMessageInMainThread, but sends a query under the QUERY
        /// code.
        /// </summary>
        public static void sendQueryInMainThread(IQuery query)
        {
            Window w = ParameterBus.getParameter<System.Windows.Window>("MainWindow");
            if (w == null)
            {
                return;
            }

            if (!w.Dispatcher.CheckAccess())
            {
                w.Dispatcher.BeginInvoke(new Action<IQuery>(sendQueryInMainThread), query);
            }
            else
            {
                sendMessage((int)MessageCode.QUERY, query);
            }
        }

        public static void sendQuery(int queryCode)
        {
            CQuery query = new CQuery(queryCode);
            sendMessage((int)MessageCode.QUERY, query);
        }

        public static void sendQuery(int queryCode, String parameterName, Object parameterValue)
        {
            CQuery query = new CQuery(queryCode, parameterName, parameterValue);
            sendMessage((int)MessageCode.QUERY, query);
        }

        /// <summary>
        /// The wrapper delegate is the handle, so unsubscribing needs this exact object; a new
        /// wrapper around the same Action would not match. Subscribing the same Action twice adds
        /// two entries, so it then runs twice per message.
        /// </summary>
        public static Object subscribeToMessage(int messageCode, Action<Object> onMessage)
        {
            if (onMessage == null)
            {
                ErrorBus.addError(telrara.Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: onMessage is null");
                return null;
            }

            MessageHandleDelegate handler = new MessageHandleDelegate(onMessage);
            if (_messageHandlers.ContainsKey(messageCode))
            {

                if (_messageHandlers[messageCode] == null)
                {
                    _messageHandlers[messageCode] = handler;
                }
                else
                {
                    _messageHandlers[messageCode] += handler;
                }
            }
            else
            {
                _messageHandlers.Add(messageCode, handler);
            }
            return handler;
        }


        /// <summary>
        /// A handle that is not a MessageHandleDelegate becomes null here and removes nothing.
        /// Removing the last handler leaves null, and the code is then dropped from the table.
        /// </summary>
        public static void unsubscribeFromMessage(int messageCode, Object messageHandle)
        {
            MessageHandleDelegate handler = messageHandle as MessageHandleDelegate;

            if (messageHandle == null)
            {
                ErrorBus.addError(telrara.Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: messageHandle is null");
                return;
            }
            if (!_messageHandlers.ContainsKey(messageCode))
            {
                ErrorBus.addError(telrara.Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: unknown messageCode");
                return;
            }
            if (_messageHandlers[messageCode] != null)
            {
                _messageHandlers[messageCode] -= handler;
            }

            if (_messageHandlers[messageCode] == null)
            {
                _messageHandlers.Remove(messageCode);
            }
        }
    }
}

/*
 * Keeps pending notifications in state as a first-in, first-out queue: new ones go to the end,
 * GetNotification returns a copy of the oldest and RemoveNotification drops it. Callers read a
 * notification, then remove it to move on; the copy keeps their changes out of state.
 */
using DraviBex.FencingSerialization;
using System.Collections.Generic;

namespace DraviBex.SharedLogic.Modules
{
    public class NotificationModule
    {
        private SharedLogicCore _sharedLogicCore;

        public NotificationModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        internal void AddNotification(S.NotificationContainer notification)
        {
            _sharedLogicCore.State.ActiveNotifications.Add(notification);
        }

        /// <summary>
        /// Returns null on an empty queue.
        /// </summary>
        public S.NotificationContainer GetNotification()
        {
            if (_sharedLogicCore.State.ActiveNotifications.Count > 0)
            {
                var notificationContainer = _sharedLogicCore.State.ActiveNotifications[0];
                return FencingSerializer.Clone(notificationContainer);
            }

            return null;
        }

        /// <summary>
        /// Does nothing on an empty queue.
        /// </summary>
        internal void RemoveNotification()
        {
            if (_sharedLogicCore.State.ActiveNotifications.Count == 0)
                return;

            var notifContainer = _sharedLogicCore.State.ActiveNotifications[0];
            _sharedLogicCore.State.ActiveNotifications.Remove(notifContainer);
        }
    }
}

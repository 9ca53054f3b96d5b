/* Stand-in for Plugin.FirebasePushNotification: a plain stand-in for the device's push service; a test
   raises its events as the device would. */
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new DevicePushNotification();
    }

    public interface IFirebasePushNotification
    {
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationOpened;

        void RaiseTokenRefresh(string token);

        void RaiseNotificationOpened(IDictionary<string, object> data);
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    class DevicePushNotification : IFirebasePushNotification
    {
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        /// <summary>
        /// Nothing in this stub ever raises this event, so a handler on it never runs; the real
        /// plugin raises it when a message reaches the device.
        /// </summary>
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationOpened;

        public void RaiseTokenRefresh(string token) =>
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));

        public void RaiseNotificationOpened(IDictionary<string, object> data) =>
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }
}

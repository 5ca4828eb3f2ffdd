// Stand-in for Firebase: app, instance id and messaging, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object { public static FirebaseApp InitializeApp(Context context) => new FirebaseApp(); }
}
namespace Firebase.Iid
{
    public interface IInstanceIdResult : global::Android.Runtime.IJavaObject { string Token { get; } }
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public virtual global::Android.Gms.Tasks.Task GetInstanceId() => null;
    }
}
namespace Firebase.Messaging
{
    public sealed class RemoteMessage : Java.Lang.Object { }
    public class FirebaseMessagingService : global::Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}

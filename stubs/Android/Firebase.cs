// Stand-in for Firebase: app, instance id and messaging, so that the app builds and runs on this machine without
// Android. Only the types and members that the app uses. The device's push token is made on the device the first
// time it is asked for and kept in the data folder; StandIn.Hardware.NewPushToken makes a new one.
using System;
using System.IO;
using Android.Content;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        static readonly object Gate = new object();
        static FirebaseApp _default;

        FirebaseApp() { }

        public static FirebaseApp InitializeApp(Context context)
        {
            lock (Gate)
            {
                return _default ?? (_default = new FirebaseApp());
            }
        }

        internal static bool Initialized => _default != null;
    }
}

namespace Firebase.Iid
{
    public interface IInstanceIdResult : global::Android.Runtime.IJavaObject
    {
        string Token { get; }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        static readonly FirebaseInstanceId Default = new FirebaseInstanceId();

        // As Firebase: the default app must have been initialised first.
        public static FirebaseInstanceId Instance
            => FirebaseApp.Initialized ? Default : throw new InvalidOperationException("Default FirebaseApp is not initialized in this process. Make sure to call FirebaseApp.initializeApp(Context) first.");

        public virtual global::Android.Gms.Tasks.Task GetInstanceId() => new global::Android.Gms.Tasks.DoneTask(() => new Result(Token()));

        static string TokenFile => Path.Combine(global::Android.App.Application.Context.FilesDir.AbsolutePath, "push-token");

        // The saved token, made and saved the first time.
        internal static string Token()
        {
            lock (Default)
            {
                return File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : NewToken();
            }
        }

        internal static string NewToken()
        {
            lock (Default)
            {
                var token = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(48)).Replace('+', '-').Replace('/', '_');
                File.WriteAllText(TokenFile, token);
                return token;
            }
        }

        sealed class Result : Java.Lang.Object, IInstanceIdResult
        {
            public Result(string token) { Token = token; }
            public string Token { get; }
        }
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

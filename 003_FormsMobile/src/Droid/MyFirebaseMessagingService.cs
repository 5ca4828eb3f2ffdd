/*
 * Receives Firebase Cloud Messaging events for the app. When a new registration token is issued
 * and the user holds a valid sign-in token, it fetches the instance ID token. It then sends that
 * token to AuthenticationManager.DeviceInfo along with the OS version, device model and app
 * version name. Incoming messages get only the base handling.
 */
using Android.App;
using Android.Gms.Extensions;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Iid;
using Firebase.Messaging;
using Forms.Common.User;
using Forms.Data.Services;
using Xamarin.Essentials;
using RemoteMessage = Firebase.Messaging.RemoteMessage;

namespace Forms.Mobile.Droid
{
    [Service(Name = "com.triangle.form.MyFirebaseMessagingService", Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override async void OnNewToken(string token)
        {
            base.OnNewToken(token);

            IToken tok = Identity.Current.Token;

            // Without a valid sign-in, no device information is sent.
            if (tok != null && tok.IsValid)
            {
                // The token sent to the server comes from this instance ID result.
                IInstanceIdResult result = await Firebase.Iid.FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();

                await AuthenticationManager.DeviceInfo(new DeviceModel() { Token = result.Token , OS = DeviceInfo.VersionString, Model = DeviceInfo.Model,  AppVersion = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName});
            }
        }

        public override void OnMessageReceived(RemoteMessage remoteMessage)
        {
            base.OnMessageReceived(remoteMessage);
        }
    }
}

/*
 * Makes an animated drawable loop: whenever its animation ends, the callback starts it again on
 * the main thread.
 */
using Android.Graphics.Drawables;
using Xamarin.Essentials;

namespace Forms.Mobile.Droid
{
    public class RepeatAnimationCallback : AndroidX.VectorDrawable.Graphics.Drawable.Animatable2CompatAnimationCallback
    {
        public override void OnAnimationEnd(Drawable drawable)
        {
            MainThread.InvokeOnMainThreadAsync(() => { (drawable as Android.Graphics.Drawables.IAnimatable).Start(); });
        }
    }
}

// Stand-in for Mono.Android: Android.Animation and Android.Text, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Android.Animation
{
    public class ObjectAnimator : Java.Lang.Object
    {
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator();
        public ObjectAnimator SetDuration(long duration) => this;
        public void Start() { }
    }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { ClassText = 1, ClassNumber = 2, NumberFlagSigned = 4096, NumberFlagDecimal = 8192 }
    [Flags] public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }
    public interface ISpanned : Java.Lang.ICharSequence { }
    public interface IInputFilter : Android.Runtime.IJavaObject { }
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter { public InputFilterLengthFilter(int max) { } }
    public static class Html { public static ISpanned FromHtml(string source, FromHtmlOptions flags) => null; }
    public class TextUtils : Java.Lang.Object
    {
        public sealed class TruncateAt : Java.Lang.Object { public static TruncateAt End { get; } = new TruncateAt(); }
    }
    public class TextChangedEventArgs : EventArgs { }
    public class AfterTextChangedEventArgs : EventArgs { }
}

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
    /// <summary>Animations end at once: Start sets the last value.</summary>
    public class ObjectAnimator : Java.Lang.Object
    {
        Java.Lang.Object _target;
        string _property;
        float[] _values;
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator { _target = target, _property = propertyName, _values = values };
        public ObjectAnimator SetDuration(long duration) => this;
        public void Start()
        {
            if (_property == "translationX" && _target is View view && _values.Length > 0) view.TranslationX = _values[_values.Length - 1];
        }
    }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { ClassText = 1, ClassNumber = 2, NumberFlagSigned = 4096, NumberFlagDecimal = 8192 }
    [Flags] public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }
    public interface ISpanned : Java.Lang.ICharSequence { }
    public interface IInputFilter : Android.Runtime.IJavaObject { }
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        internal int Max { get; }
    }
    /// <summary>Html.fromHtml: the text without its tags.</summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) =>
            new Spanned(System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(source ?? "", "<[^>]*>", "")));
        sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string _text;
            public Spanned(string text) { _text = text; }
            public override string ToString() => _text;
        }
    }
    public class TextUtils : Java.Lang.Object
    {
        public sealed class TruncateAt : Java.Lang.Object { public static TruncateAt End { get; } = new TruncateAt(); }
    }
    public class TextChangedEventArgs : EventArgs { }
    public class AfterTextChangedEventArgs : EventArgs { }
}

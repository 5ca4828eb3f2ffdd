// Stand-in for Mono.Android: Android.Widget, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Android.Widget
{
    using Android.Content;
    using Android.Views;
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ToastLength { Short = 0, Long = 1 }
    public interface ISpinnerAdapter : Android.Runtime.IJavaObject { }
    public class Toast : Java.Lang.Object
    {
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast();
        public virtual void Show() { }
    }
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public class EditorActionEventArgs : EventArgs { public bool Handled { get; set; } = true; }
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;
        public string Text { get; set; }
        public Java.Lang.ICharSequence TextFormatted { get; set; }
        public string Hint { get; set; }
        public float TextSize { get; set; }
        public Android.Graphics.Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }
        public Android.Text.TextPaint Paint { get; } = new Android.Text.TextPaint();
        public void SetTextColor(Android.Graphics.Color color) { }
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) { }
        public void SetTypeface(Android.Graphics.Typeface tf, Android.Graphics.TypefaceStyle style) { }
        public void SetMaxLines(int maxLines) { }
        public void SetLines(int lines) { }
        public void SetFilters(Android.Text.IInputFilter[] filters) { }
    }
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public void SetSelection(int index) { }
    }
    public class Button : TextView { public Button(Context context) : base(context) { } }
    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context) { }
        public class CheckedChangeEventArgs : EventArgs { public bool IsChecked { get; set; } }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public bool Checked { get; set; }
    }
    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public sealed class ScaleType : Java.Lang.Object { public static ScaleType CenterCrop { get; } = new ScaleType(); }
        public Android.Graphics.Drawables.Drawable Drawable { get; set; }
        public void SetImageBitmap(Android.Graphics.Bitmap bm) { }
        public void SetImageResource(int resId) { }
        public void SetScaleType(ScaleType scaleType) { }
    }
    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public float Weight { get; set; }
        }
        public Orientation Orientation { get; set; }
        public void SetGravity(GravityFlags gravity) { }
    }
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
        public void SetGravity(GravityFlags gravity) { }
    }
    public class ProgressBar : View { public ProgressBar(Context context) : base(context) { } public int Progress { get; set; } public int Max { get; set; } = 100; }
    public abstract class AbsSeekBar : ProgressBar { protected AbsSeekBar(Context context) : base(context) { } public Android.Graphics.Drawables.Drawable Thumb { get; set; } }
    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }
        public class ProgressChangedEventArgs : EventArgs { public int Progress { get; set; } public bool FromUser { get; set; } }
        public class StopTrackingTouchEventArgs : EventArgs { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
    }
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        public class ItemSelectedEventArgs : EventArgs { public int Position { get; set; } }
    }
    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public ISpinnerAdapter Adapter { get; set; }
        public void SetSelection(int position) { }
    }
    public class ArrayAdapter<T> : Java.Lang.Object, ISpinnerAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { }
    }
    public class DatePicker : FrameLayout { public DatePicker(Context context) : base(context) { } }
    public class TimePicker : FrameLayout { public TimePicker(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
}

namespace Android.Text { public class TextPaint : Android.Graphics.Paint { } }

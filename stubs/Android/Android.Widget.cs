// Stand-in for Mono.Android: Android.Widget, so that the app builds and runs on this machine without Android. Only the types
// and members that the app uses. Setting text, checked state, progress or a selection in code raises the events Android
// raises for it.
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>A toast is recorded by the device and shown by the next screen.</summary>
    public class Toast : Java.Lang.Object
    {
        string _text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };
        public virtual void Show()
        {
            lock (StandIn.Host.Toasts) StandIn.Host.Toasts.Add(_text);
        }
    }
    public class TextView : View
    {
        string _text = "";
        Android.Text.IInputFilter[] _filters = new Android.Text.IInputFilter[0];
        public TextView(Context context) : base(context) { }
        public TextView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public class EditorActionEventArgs : EventArgs { public bool Handled { get; set; } = true; }
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;
        /// <summary>Never null; setting it (to any value) tells the text listeners, as setText does.</summary>
        public string Text
        {
            get => _text;
            set
            {
                var text = value ?? "";
                foreach (var f in _filters.OfType<Android.Text.InputFilterLengthFilter>())
                {
                    if (text.Length > f.Max) text = text.Substring(0, f.Max);
                }
                _text = text;
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
                AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs());
            }
        }
        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(_text);
            set => Text = value?.ToString();
        }
        public string Hint { get; set; }
        public float TextSize { get; set; }
        public Android.Graphics.Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }
        public Android.Text.TextPaint Paint { get; } = new Android.Text.TextPaint();
        internal Android.Graphics.Color? TextColor { get; private set; }
        public void SetTextColor(Android.Graphics.Color color) { TextColor = color; }
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) { TextSize = size; }
        public void SetTypeface(Android.Graphics.Typeface tf, Android.Graphics.TypefaceStyle style) { Typeface = tf; }
        public void SetMaxLines(int maxLines) { }
        public void SetLines(int lines) { }
        public void SetFilters(Android.Text.IInputFilter[] filters) { _filters = filters ?? new Android.Text.IInputFilter[0]; }
        internal void RaiseEditorAction() => EditorAction?.Invoke(this, new EditorActionEventArgs());
    }
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public void SetSelection(int index) { }
    }
    public class Button : TextView { public Button(Context context) : base(context) { } }
    public abstract class CompoundButton : Button
    {
        bool _checked;
        protected CompoundButton(Context context) : base(context) { }
        public class CheckedChangeEventArgs : EventArgs { public bool IsChecked { get; set; } }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        /// <summary>A change (only a change) tells the listeners.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs { IsChecked = value });
            }
        }
        /// <summary>A user's click toggles the button, then tells the click listeners.</summary>
        internal override bool PerformClick()
        {
            if (!Enabled) return false;
            Checked = !Checked;
            return base.PerformClick();
        }
    }
    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public sealed class ScaleType : Java.Lang.Object { public static ScaleType CenterCrop { get; } = new ScaleType(); }
        public Android.Graphics.Drawables.Drawable Drawable { get; set; }
        internal bool HasImage => Drawable != null;
        public void SetImageBitmap(Android.Graphics.Bitmap bm) { Drawable = bm == null ? null : new StandIn.ImageDrawable(); }
        public void SetImageResource(int resId) { Drawable = new StandIn.ImageDrawable(); }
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
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
    }
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
        public void SetGravity(GravityFlags gravity) { }
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
    }
    public class ProgressBar : View
    {
        int _progress;
        int _max = 100;
        public ProgressBar(Context context) : base(context) { }
        /// <summary>Kept within 0..Max; a change tells a seek bar's listeners.</summary>
        public int Progress
        {
            get => _progress;
            set => SetProgress(value, false);
        }
        public int Max
        {
            get => _max;
            set
            {
                _max = Math.Max(0, value);
                if (_progress > _max) SetProgress(_max, false);
            }
        }
        internal void SetProgress(int value, bool fromUser)
        {
            var progress = Math.Max(0, Math.Min(_max, value));
            if (progress == _progress) return;
            _progress = progress;
            OnProgressChanged(fromUser);
        }
        internal virtual void OnProgressChanged(bool fromUser) { }
    }
    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { }
        public Android.Graphics.Drawables.Drawable Thumb { get; set; } = new StandIn.ImageDrawable();
    }
    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }
        public class ProgressChangedEventArgs : EventArgs { public int Progress { get; set; } public bool FromUser { get; set; } }
        public class StopTrackingTouchEventArgs : EventArgs { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        internal override void OnProgressChanged(bool fromUser) => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs { Progress = Progress, FromUser = fromUser });
        /// <summary>The user drags the thumb to a value and lifts the finger.</summary>
        internal void Drag(int value)
        {
            SetProgress(value, true);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs());
        }
    }
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        public class ItemSelectedEventArgs : EventArgs { public int Position { get; set; } }
    }
    /// <summary>
    /// The selection is reported to ItemSelected on the next layout, once for each new position, as Android does (a new
    /// adapter selects its first item).
    /// </summary>
    public class Spinner : AdapterView
    {
        ISpinnerAdapter _adapter;
        int _selected = -1;
        int _reported = -1;
        bool _checkPosted;
        public Spinner(Context context) : base(context) { }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _reported = -1;
                _selected = Count > 0 ? 0 : -1;
                PostCheck();
            }
        }
        public void SetSelection(int position)
        {
            _selected = position;
            PostCheck();
        }
        internal int Count => (_adapter as StandIn.IListItems)?.Count ?? 0;
        internal string ItemText(int position) => (_adapter as StandIn.IListItems)?.ItemText(position);
        internal int SelectedPosition => _selected;
        /// <summary>The user picks an item.</summary>
        internal void Pick(int position)
        {
            _selected = position;
            CheckSelection();
        }
        void PostCheck()
        {
            if (_checkPosted) return;
            _checkPosted = true;
            StandIn.Host.Post(CheckSelection);
        }
        void CheckSelection()
        {
            _checkPosted = false;
            if (_selected == _reported || _selected < 0) return;
            _reported = _selected;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs { Position = _selected });
        }
    }
    public class ArrayAdapter<T> : Java.Lang.Object, ISpinnerAdapter, StandIn.IListItems
    {
        readonly IList<T> _objects;
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { _objects = objects; }
        int StandIn.IListItems.Count => _objects.Count;
        string StandIn.IListItems.ItemText(int position) => _objects[position]?.ToString();
    }
    public class DatePicker : FrameLayout { public DatePicker(Context context) : base(context) { } }
    public class TimePicker : FrameLayout { public TimePicker(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
}

namespace Android.Text { public class TextPaint : Android.Graphics.Paint { } }

namespace StandIn
{
    /// <summary>The items of a list adapter, as text.</summary>
    internal interface IListItems
    {
        int Count { get; }
        string ItemText(int position);
    }
}

/*
 * A RecyclerView view holder base binds one form input to a row view and uses the optional label
 * and error TextViews in its layout. Set points the input's validation and value-change callbacks
 * at this holder, then calls the subclass's InputSet. Value changes come back through
 * InputChanged, which clears the error when validation passes and then notifies listeners. Removed
 * undoes that wiring, so each Set should be paired with a Removed before the holder is rebound.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;
using Forms.Mobile.Components.FormItems.Inputs;
using Android.App;
using Android.Views;
using Android.Views.Animations;
using Android.Content.Res;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using System;
using System.Linq;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public abstract class FormItemHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Either view is null when the layout lacks its id, and every use checks for that.
        /// </summary>
        private TextView _error;
        private TextView _label;
        /// <summary>
        /// Holds the input's own ValueChanged callback, so it still runs after Set replaces it with
        /// InputChanged.
        /// </summary>
        private ValueChangedCallback _valueChanged;
        public int Row { set; get; }

        public TextView Label { get { return _label; } }
        public AppCompatActivity Activity { set; get; }
        public Context Context { set; get; }

        public Input Input { private set; get; }

        public bool Editable { set; get; }

        public ValueChangedCallback ValueChanged { get; set; }

        public event EventHandler<EventArgs> Updated;

        public FormItemHolder(View itemView) : base(itemView)
        {
            Context = ItemView.Context;

            _error = itemView.FindViewById<TextView>(Resource.Id.input_error);
            _label = itemView.FindViewById<TextView>(Resource.Id.input_label);
        }

        /// <summary>
        /// Set calls this after Input is assigned and the callbacks are wired, so subclasses can
        /// read Input here.
        /// </summary>
        public abstract void InputSet();

        public virtual void Condense()
        {
            if (_label != null)
            {
                _label.Visibility = ViewStates.Gone;
            }
        }

        public void Set(Input input)
        {
            Input = input;

            if (_label != null)
            {
                // The red asterisk is added only when the "required" option is true; otherwise the
                // title ends with a single space.
                var text = Html.FromHtml(Input.GetTitle() + " " + (Input.GetOption<bool>("required") ? "<font color='#c50000'>*</font>" : ""), FromHtmlOptions.ModeCompact);
                _label.TextFormatted = text;
                _label.SetTextSize(ComplexUnitType.Sp, 18);

                if (Input.HasOption("hideTitle") && Input.GetOption<bool>("hideTitle"))
                {
                    _label.Visibility = ViewStates.Gone;
                }

                if (Input.HasOption("titleColor"))
                {
                    _label.SetTextColor(Android.Graphics.Color.ParseColor(Input.GetOption("titleColor")));
                }
            }


            Input.ValidationErrors = ShowValidation;
            // Read before the next line overwrites it, or the earlier callback would be lost.
            _valueChanged = Input.ValueChanged;
            Input.ValueChanged = InputChanged;
            InputSet();
            // Clears any message left from an input previously bound to this recycled view, then
            // shows the first of the new input's errors, if any.
            HideError();
            ShowValidation(Input.Errors);
        }



        private void InputChanged(Input input)
        {
            // Only a passing validation hides the error; a failing one leaves the error view
            // unchanged here.
            if (input.Validate(false))
            {
                HideError();
            }

            // The holder's callback runs first, then the input's earlier one, then Updated with
            // the input as sender.
            ValueChanged?.Invoke(input);
            _valueChanged?.Invoke(input);
            Updated?.Invoke(input, EventArgs.Empty);
        }

        private void ShowValidation(System.Collections.Generic.IEnumerable<string> errors)
        {
            // Null or empty input returns without hiding anything, so a message already shown
            // stays visible.
            if (errors == null || !errors.Any())
            {
                return;
            }

            DisplayError(errors.First());
        }

        public virtual void Removed()
        {
            Input.ValidationErrors = null;
            // The callback the input had before Set is given back, so a later Set keeps it.
            Input.ValueChanged = _valueChanged;
            Input.OptionChanged = null;
            Input = null;
        }
        public virtual void Attached() { }
        public virtual void Added() { }
        public virtual void Clear() { }

        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        protected virtual void DisplayError(string message)
        {
            if (_error != null)
            {
                // The update is posted, not run at once, so it reaches the view later on the
                // application's synchronization context, in the order the posts were made.
                Application.SynchronizationContext.Post(o =>
                {
                    _error.Text = message;
                    _error.Visibility = ViewStates.Visible;
                }, null);
            }
        }

        protected virtual void HideError()
        {
            if (_error != null)
            {
                Application.SynchronizationContext.Post(o =>
                {
                    _error.Text = "";
                    _error.Visibility = ViewStates.Gone;
                }, null);
            }
        }

        public virtual void Focus()
        {
            ItemView.RequestFocus();
        }
    }
}

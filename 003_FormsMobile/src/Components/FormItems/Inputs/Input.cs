/*
 * Base for every form input. All its state, the current value included, lives in a
 * string-to-string option dictionary; SetOptions seeds it and the typed getters convert on read.
 * Call order matters: SetOptions must come before BindEvents, and SetOption works only after it,
 * unless events are disabled. BindEvents turns the event models from SetEvents into observation
 * configurations by finding the observed inputs' ValueObservers in the form collection.
 * InputUpdated later applies a configured option value when its conditions hold, and value changes
 * are validated before ValueChanged and Changed report them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Forms.Common.Forms;
using Forms.Mobile.Components.FormItems.Inputs.Observations;

namespace Forms.Mobile.Components.FormItems.Inputs
{
	public abstract class Input : FormItem, IInput
	{
		public event EventHandler<EventArgs> Changed;

		public const string OptionEnabled = "enabled";
		public const string OptionRequired = "required";
		public const string OptionVisible = "visible";
		public const string OptionToken = "token";
		public const string OptionValue = "value";
		public const string OptionTitle = "title";

		/// <summary>
		/// IDs of the inputs this one reacts to, rebuilt by BindEvents.
		/// </summary>
		private List<int> _observedInputs;
		private List<EventModel> _events;
		private bool _eventsBound;
		private bool _eventsDisabled;
		/// <summary>
		/// _defaultOptions keeps the dictionary passed to SetOptions; _optionStates is the live
		/// copy that GetDirtyOptions compares against it.
		/// </summary>
		private Dictionary<string, string> _defaultOptions;
		private Dictionary<string, string> _optionStates;


		public bool EventsDisabled
		{
			get => _eventsDisabled;
			set => _eventsDisabled = value;
		}

		public QuestionModel Question { get; set; }
		public int ID { get; set; }
		public int FormID { get; set; }
		public List<string> Errors { get; set; }

		public virtual bool IsEnabled => GetOption<bool>(OptionEnabled);
		public virtual bool IsRequired => GetOption<bool>(OptionRequired);
		public virtual bool IsVisible => GetOption<bool>(OptionVisible);
		public virtual string Token => GetOption<string>(OptionToken);

		/// <summary>
		/// Containers set this to their own OnValueChanged, so a child's change bubbles up with the
		/// child as argument.
		/// </summary>
		public ValueChangedCallback ValueChanged;

		public OptionChangedCallback OptionChanged;

		public ValidationErrorCallback ValidationErrors;

		public Observer ValueObserver { get; set; }
		public List<ObservationConfiguration> ObserverConfigCollection { get; private set; }

		public Input(string itemType) : base(itemType)
		{
			_defaultOptions = new Dictionary<string, string>();
			_observedInputs = new List<int>();
			_events = new List<EventModel>();
			Errors = new List<string>();
			ObserverConfigCollection = new List<ObservationConfiguration>();
		}

		public virtual void InputUpdated(IInput input)
		{
			// Ignores inputs that BindEvents did not gather. For each configuration that watches
			// the changed ID and whose conditions validate, it sets the configured option, so when
			// two match on the same option the later one wins.
			if (_observedInputs.Contains(input.ID))
			{
				foreach (var observerConfig in ObserverConfigCollection)
				{
					if (observerConfig.ContainsID(input.ID))
					{
						if (observerConfig.Validate())
						{
							SetOption(observerConfig.InputOption, observerConfig.Value);
						}
					}
				}
			}
		}

		public virtual string GetValue()
		{
			// An unset value reads as an empty string rather than null.
			if (!_optionStates.ContainsKey(OptionValue))
			{
				return string.Empty;
			}
			return _optionStates[OptionValue];
		}

		public virtual T GetValue<T>()
		{
			return GetOption<T>(OptionValue);
		}

		public virtual bool SetValue(string value)
		{
			return SetValue(value, false);
		}

		public bool SetValue(string value, bool suppressChangeEvent)
		{
			// The value is stored even when validation fails, but the change is reported only for
			// a valid value; with Max 10, SetValue("12") keeps "12", returns false and raises
			// nothing.
			_optionStates[OptionValue] = value;
			var res = Validate();
			if (res && !suppressChangeEvent)
			{
				OnValueChanged(this);
			}
			return res;
		}

		public Dictionary<string, string> GetOptions()
		{
			return _optionStates.ToDictionary(k => k.Key, v => v.Value);
		}
		public Dictionary<string, string> GetDirtyOptions()
		{
			// An option is dirty when it has no default or its value differs from the default;
			// keys added by LoadOptionState count as dirty.
			return _optionStates.Where(w => !_defaultOptions.ContainsKey(w.Key) || _defaultOptions.ContainsKey(w.Key) && !_defaultOptions[w.Key].Equals(w.Value)).ToDictionary(k => k.Key, v => v.Value);
		}

		public string GetOption(string option)
		{
			if (!_optionStates.ContainsKey(option))
			{
				return null;
			}

			return _optionStates[option];
		}

		public bool HasOption(string option)
		{
			return _optionStates.ContainsKey(option);
		}

		public T GetOption<T>(string option)
		{
			// Missing or unconvertible values give default(T): "true" reads as true for bool,
			// while "abc" read as int gives 0. So IsEnabled, IsRequired and IsVisible are false
			// when their option is absent.
			if (_optionStates.ContainsKey(option))
			{
				string type = typeof(T).Name;
				if (type == nameof(DateTime))
				{
					// DateTime is parsed directly; a blank string gives default(T) rather than a
					// parse error.
					if (string.IsNullOrWhiteSpace(_optionStates[option]))
					{
						return default(T);
					}
					return (T)(object)DateTime.Parse(_optionStates[option]);
				}
				else
				{
					var converter = TypeDescriptor.GetConverter(typeof(T));
					if (converter.CanConvertFrom(typeof(string)) && converter.IsValid(_optionStates[option]))
					{
						return (T)converter.ConvertFromString(_optionStates[option]);
					}
				}
			}
			return default(T);
		}

		public void SetOption(string option, string value)
		{
			if (!_eventsDisabled && !_eventsBound)
			{
				throw new Exception("Options cannot be set until BindEvents has been invoked.");
			}

			// Only options seeded by SetOptions or LoadOptionState can change; any other key is
			// ignored without notice.
			if (_optionStates != null && _optionStates.ContainsKey(option))
			{
				_optionStates[option] = value;
				// OptionUpdated lets a subclass react first, for instance by resetting its value,
				// and then OptionChanged listeners hear of it.
				OptionUpdated(option);
				OnOptionChanged(option);
			}
		}

		public void SetOptions(Dictionary<string, string> options)
		{
			if (!_eventsDisabled && _eventsBound)
			{
				throw new Exception("Options cannot be set once BindEvents has been invoked.");
			}

			_defaultOptions = options ?? throw new ArgumentNullException(nameof(options));
			_optionStates = options.ToDictionary(k => k.Key, v => v.Value);
			// The subclass hook runs once the state exists, so it may read options and call
			// SetValue.
			OptionsInitialized();
		}

		protected virtual void OptionsInitialized()
		{

		}
		protected virtual void OptionUpdated(string option)
		{

		}

		public void LoadOptionState(IDictionary<string, string> options)
		{
			// Overwrites or adds keys directly, with no binding check, no validation and no change
			// callbacks.
			foreach (var option in options)
			{
				if (_optionStates.ContainsKey(option.Key))
				{
					_optionStates[option.Key] = option.Value;
				}
				else
				{
					_optionStates.Add(option.Key, option.Value);
				}
			}
		}

		public Input FindInputByToken(string token)
		{
			// Returns the first input with the token among top-level inputs, grid children and
			// group tables, or null if none matches.
			foreach (var item in ItemCollection)
			{
				if (item is GridItem gridItem)
				{
					foreach (var input in gridItem.Items)
					{
						if (input is Input inp)
						{
							if (inp.Token == token)
							{
								return inp;
							}
						}
					}
				}
				else
				{
					if (item is GroupTable table)
					{
						// When this input sits in a table row, only its own row is searched, so a
						// row input resolves a token to a sibling and never to the table's totals
						// or to other rows.
						var hasThis = table.Rows.Any(w => w.Items.Any(inp => inp.UUID == UUID));

						if (hasThis)
						{
							foreach (var input in table.Rows.Where(w => w.Items.Any(inp => inp.UUID == UUID))
									.SelectMany(s => s.Items).ToList())
							{
								if (input is Input inp)
								{
									if (inp.Token == token)
									{
										return inp;
									}
								}
							}
							continue;
						}

						// From outside the table, a token names the column total, not any row's
						// input.
						if (table.Totals.ContainsKey(token))
						{
							return table.Totals[token];
						}
					}
					else if (item is Input input)
					{
						if (input.Token == token)
						{
							return input;
						}
					}
				}
			}

			return null;
		}

		public virtual void BindEvents(FormItemCollection collection)
		{
			if (_eventsDisabled)
			{
				return;
			}
			_observedInputs = new List<int>();
			ObserverConfigCollection.Clear();

			foreach (var e in _events)
			{
				// Each event sets one option to one value, and each of its conditions becomes a
				// group of observers.
				var cfg = new ObservationConfiguration { InputOption = e.Property, Value = e.Value };

				foreach (var condition in e.Conditions)
				{
					var item = new ObservationConfigurationObservers();
					cfg.Collection.Add(item);
					foreach (var obs in condition.Observations)
					{
						// An unknown observation type leaves the enum at its default value rather
						// than failing.
						Enum.TryParse(obs.ObservationType, out Observation observation);
						var observers = new List<Observer>();

						collection.GetItems().ForEach(i =>
						{
							if (i is GridItem gridItem)
							{
								gridItem.Items.ToList().ForEach(item =>
								{
									if (item is Input inp)
									{
										if (inp.ID.Equals(obs.QuestionID))
										{
											observers.Add(inp.ValueObserver);
										}
									}
								});

							}
							else if (i is GroupTable table)
							{
								// Inside a table, observed inputs are looked up only in this
								// input's row; from outside, they are looked up in every row.
								var inputInTable = table.Rows.Any(w => w.Items.Any(inp => inp.UUID == UUID));
								table.Rows.Where(w => !inputInTable || w.Items.Any(inp => inp.UUID == UUID)).SelectMany(s => s.Items).ToList().ForEach(item =>
								{
									if (item is Input inp)
									{
										if (inp.ID.Equals(obs.QuestionID))
										{
											observers.Add(inp.ValueObserver);
										}
									}
								});
							}
							else if (i is Input inp)
							{
								if (inp.ID.Equals(obs.QuestionID))
								{
									observers.Add(inp.ValueObserver);
								}
							}
						});

						if (observers.Any())
						{
							foreach (var observer in observers)
							{
								item.Observers.Add(new ObservationConfigurationObserver
								{
									InputID = obs.QuestionID,
									Value = obs.Value,
									Observation = observation,
									Observer = observer
								});
							}
						}
					}
				}
				ObserverConfigCollection.Add(cfg);
			}

			if (ObserverConfigCollection.Any())
			{
				_observedInputs.AddRange(ObserverConfigCollection.SelectMany(s => s.Collection.SelectMany(c => c.Observers)).Select(s => s.InputID).Distinct());
			}

			_eventsBound = true;
		}

		public virtual bool Validate(bool completing = false)
		{
			Errors.Clear();
			// The required check runs only when completing, so blanks are allowed while editing;
			// subclass rules then add to the same Errors list.
			if (completing && IsRequired && string.IsNullOrWhiteSpace(GetValue()))
			{
				Errors.Add(GetTitle() + " required.");
			}
			CheckValidation(completing);
			if (Errors.Any())
			{
				Errors.ForEach(f => System.Console.WriteLine(f));
				// Any error makes the input invalid, and the whole list goes to the
				// ValidationErrors callback.
				ValidationErrors?.Invoke(Errors);
				return false;
			}

			return true;
		}

		protected virtual void CheckValidation(bool completing = false)
		{

		}

		public string GetTitle()
		{
			if (_optionStates != null && _optionStates.ContainsKey(OptionTitle))
			{
				return _optionStates[OptionTitle];
			}

			return null;
		}

		internal void SetEvents(List<EventModel> events)
		{
			_events = events ?? throw new ArgumentNullException(nameof(events));
		}

		private void OnOptionChanged(string option)
		{
			OptionChanged?.Invoke(option);
		}

		protected virtual void OnValueChanged(Input input)
		{
			// The callback receives the input that changed, and Changed uses it as the sender.
			ValueChanged?.Invoke(input);
			Changed?.Invoke(input, EventArgs.Empty);
		}
		public virtual void OnChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}
	public class InputOptionChangedEventArgs : EventArgs
	{
		public InputOptionChangedEventArgs(string option)
		{
			Option = option;
		}

		public string Option { get; private set; }
	}

}

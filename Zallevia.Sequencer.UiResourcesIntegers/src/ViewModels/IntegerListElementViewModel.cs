/*
 * Wraps one Integer model as a list row, passing name and value edits through to the model and
 * reporting input problems through INotifyDataErrorInfo. The value is edited as text: DefaultValue
 * keeps the typed string, parses it as a short, and writes the model only when parsing succeeds
 * and the value changes. ValidateShortValue keeps an error list for each property name, and every
 * ErrorsChanged raise first copies HasErrors onto the model's HasErrorHint.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Zallevia.Sequencer.Entities.Logic.Type;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesIntegers.ViewModels
{
	public class IntegerListElementViewModel : BindableBase, INotifyDataErrorInfo
	{
		private int _displayIndex;
		private Integer _model;
		private string _valueString;

		public IntegerListElementViewModel(Integer model, int displayIndex)
		{
			_model = model;

			// The text starts as the model's current value, so the binding shows it before any
			// edit.
			_valueString = _model.Value.ToString();

			this._displayIndex = displayIndex;
		}

		public Integer Model
		{
			get { return _model; }
		}

		public int Index
		{
			get { return _model.Index; }
		}

		public int DisplayIndex
		{
			get { return this._displayIndex; }
			set
			{
				this.SetProperty(ref this._displayIndex, value);
			}
		}

		public string Name
		{
			get { return _model.Name; }
			set
			{
				// Blank or unchanged names are ignored, so the model keeps its previous name and
				// no change notice is raised.
				if (string.IsNullOrWhiteSpace(value))
				{
					return;
				}
				if (_model.Name == value)
				{
					return;
				}
				_model.Name = value;

				OnPropertyChanged();
			}
		}

		public string DefaultValue
		{
			get { return this._valueString; }
			set
			{
				this._valueString = value;

				short shortValue;
				//Is number?
				if (this.ValidateShortValue(value, out shortValue))
				{
					if (_model.Value == shortValue)
					{
						return;
					}

					_model.Value = shortValue;

					OnPropertyChanged();
				}
				else
				{
					// When parsing fails, the typed text is dropped. Validating the model's
					// current value clears this property's error list and raises ErrorsChanged,
					// and then the text reverts; for example, typing abc over 5 shows 5 again.
					this.ValidateShortValue(_model.Value.ToString(), out shortValue);
					this._valueString = _model.Value.ToString();
					OnPropertyChanged();
				}
			}
		}

		public void Update()
		{
			OnPropertyChanged("ValueIndex");
			OnPropertyChanged("Name");
			OnPropertyChanged("DisplayIndex");
		}

		/// <summary>
		/// Error lists are keyed by property name, and ValidateShortValue clears and refills the
		/// list for its caller's name on every call.
		/// </summary>
		private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

		public IEnumerable GetErrors(string propertyName)
		{
			List<string> errorsForName;
			// Returns null for a property that has never been validated.
			_errors.TryGetValue(propertyName, out errorsForName);
			return errorsForName;
		}

		public bool HasErrors
		{
			get
			{
				if (_errors.Values.FirstOrDefault(l => l.Count > 0) != null)
				{
					return true;
				}

				return false;
			}
		}

		private bool ValidateShortValue(string newValueString, out short newValue, [CallerMemberName] string callerMemberName = "")
		{
			List<string> errorList;
			if (!_errors.TryGetValue(callerMemberName, out errorList))
			{
				errorList = new List<string>();
				_errors[callerMemberName] = errorList;
			}
			else
			{
				errorList.Clear();
			}

			// Empty text and a lone minus sign both count as 0 with an Empty Input. error but
			// still return true, so the model value becomes 0 while the error stays visible.
			if (string.IsNullOrEmpty(newValueString))
			{
				errorList.Add("Empty Input.");
				newValue = 0;
				this.RaiseErrorsChanged(callerMemberName);
				return true;
			}

			if (!short.TryParse(newValueString, out newValue))
			{
				if (newValueString == "-")
				{
					errorList.Add("Empty Input.");
					newValue = 0;
					this.RaiseErrorsChanged(callerMemberName);
					return true;
				}

				System.Console.WriteLine("parse error");

				return false;
			}
			_errors[callerMemberName] = errorList;
			if (errorList.Count > 0)
			{
				this.RaiseErrorsChanged(callerMemberName);
				return false;
			}

			this.RaiseErrorsChanged(callerMemberName);
			return true;
		}

		public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;

		public void RaiseErrorsChanged(string propertyName)
		{
			_model.HasErrorHint = HasErrors;

			if (ErrorsChanged != null)
			{
				var args = new System.ComponentModel.DataErrorsChangedEventArgs(propertyName);
				this.ErrorsChanged(this, args);
			}
		}
	}
}

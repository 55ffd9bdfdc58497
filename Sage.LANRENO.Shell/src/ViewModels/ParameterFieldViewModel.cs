using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using Sage.LANRENO.Shell.Properties;
using Sage.STO.Core.Reporting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;

namespace Sage.LANRENO.Shell.ViewModels
{
	/// <summary>
	/// Wraps one report parameter definition for data binding. Values are converted to the
	/// parameter's type before being written. Errors are kept per property name ("Value", "Values",
	/// "RangeStartValue", "RangeEndValue") and reported through INotifyDataErrorInfo.
	/// </summary>
	public class ParameterFieldViewModel : ViewModelBase, INotifyDataErrorInfo
	{
		#region Data Members

		/// <summary>
		/// Contains current error state for each of the properties.
		/// </summary>
		private Dictionary<string, List<string>> _dictPropertyErrors =
			new Dictionary<string, List<string>>();

		#endregion

		#region Constructor

		/// <summary>
		/// Nullary Constructor.
		/// </summary>
		public ParameterFieldViewModel()
			: base()
		{
		}

		/// <summary>
		/// Initialization constructor.
		/// </summary>
		/// <param name="iParameterFieldDefinition"></param>
		public ParameterFieldViewModel(IParameterFieldDefinition iParameterFieldDefinition)
			: this()
		{
			// SetToDefaultValue reads the definition, so it must be assigned first.
			SourceParameterFieldDefinition = iParameterFieldDefinition;
			SetToDefaultValue();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Sets the current value to the default value, if any.
		/// </summary>
		private void SetToDefaultValue()
		{
			// A discrete parameter that IsTSRange reports as true gets no initial value here, so
			// ConvertedValue stays null.
			if (SourceParameterFieldDefinition.DiscreteOrRangeKind == ParameterDiscreteOrRangeKind.Discrete)
			{
				if (!IsTSRange)
				{
					Dictionary<string, List<string>> dictChangedErrors =
						new Dictionary<string, List<string>>();

					if (SourceParameterFieldDefinition.HasCurrentValue)
					{
						// Only the first current value is used, even when several are held.
						ConvertedValue = SourceParameterFieldDefinition.CurrentValues[0].GetAsParameterDiscreteValue().DiscreteValue;
					}
					else if (!SourceParameterFieldDefinition.EnableAllowEditingDefaultValue &&
						SourceParameterFieldDefinition.DefaultValues.Length > 0)
					{
						object oDefaultDiscreteValue = SourceParameterFieldDefinition.DefaultValues[0].GetAsParameterDiscreteValue().DiscreteValue;

						if (ValueType == FieldValueType.TimeFieldType)
						{
							oDefaultDiscreteValue = ToDateTime(oDefaultDiscreteValue);
						}

						ConvertedValue = oDefaultDiscreteValue;
					}
					else
					{
						// With no definition defaults, this falls back to the type default, for
						// example 0.0 for numbers.
						ConvertedValue = GetDefaultRangeDiscreteValue();
					}

					// The definition is updated on a later dispatcher turn, while ConvertedValue
					// is set at once, so the getter shows the new value before the definition has
					// accepted it. An exception from the definition becomes the error text for
					// Value.
					Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
					{
						try
						{
							SourceParameterFieldDefinition.CurrentValue = ConvertedValue;
							RaisePropertyChanged(ValuePropertyName);
						}
						catch (Exception exOuter)
						{
							// Failure to push the initial value shows as an error on Value rather
							// than escaping the dispatcher callback.
							dictChangedErrors[ValuePropertyName] =
								new List<string>() { exOuter.Message };
						}

						UpdateErrorStates(dictChangedErrors);
					}));
				}
			}
			else // Range
			{
				Dictionary<string, List<string>> dictChangedErrors =
					new Dictionary<string, List<string>>();

				if (SourceParameterFieldDefinition.HasCurrentValue)
				{
					ConvertedRangeStartValue = SourceParameterFieldDefinition.CurrentValues[0].GetAsParameterRangeValue().StartValue;
					ConvertedRangeEndValue = SourceParameterFieldDefinition.CurrentValues[0].GetAsParameterRangeValue().EndValue;
				}
				else
				{
					ConvertedRangeStartValue = GetDefaultRangeStartValue();
					ConvertedRangeEndValue = GetDefaultRangeEndValue();
				}

				Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
				{
					try
					{
						// The range is rebuilt from scratch so that only one start–end pair is
						// held.
						SourceParameterFieldDefinition.ClearCurrentValues();
						SourceParameterFieldDefinition.AddCurrentRangeValue(ConvertedRangeStartValue,
							ConvertedRangeEndValue);
						SourceParameterFieldDefinition.ApplyCurrentValues();
					}
					catch (Exception exOuter)
					{
						// A failure while applying the initial range is shown on both range
						// fields, because it cannot be tied to one end.
						dictChangedErrors[RangeStartValuePropertyName] =
							new List<string>() { exOuter.Message };
						dictChangedErrors[RangeEndValuePropertyName] =
							new List<string>() { exOuter.Message };
					}

					UpdateErrorStates(dictChangedErrors);
				}));
			}
		}

		/// <summary>
		/// Performs the conversion from a value to the field's native value type.
		/// </summary>
		/// <param name="oFromValue">Value to convert.</param>
		/// <param name="oConvertedValue">Out parameter receiving the converted value.</param>
		/// <param name="rstrErrorMessage">Out parameter receiving the error message.</param>
		private bool ConvertToParameterValueType(object oFromValue, out object oConvertedValue, ref string rstrErrorMessage)
		{
			// The out value is assigned before the try, so it is set even on failure. A ValueType
			// not handled in the switch is passed through unchanged.
			oConvertedValue = oFromValue;

			try
			{
				switch (SourceParameterFieldDefinition.ValueType)
				{
					case FieldValueType.BooleanFieldType:
						if (oFromValue is string)
						{
							// Only "true", in any letter case, gives true. Every other string, for
							// example "yes", gives false and raises no error.
							oConvertedValue = (oFromValue as string).ToLower() == "true";
						}
						else
						{
							// An unboxing cast needs the exact boxed type. A boxed int, for
							// example, throws InvalidCastException and ends up as the generic
							// error.
							oConvertedValue = (bool)oFromValue;
						}
						break;
					case FieldValueType.StringFieldType:
						oConvertedValue = oFromValue.ToString();
						break;
					case FieldValueType.CurrencyFieldType:
						if (oFromValue is string)
						{
							oConvertedValue = Convert.ToDouble(oFromValue as string);
						}
						else
						{
							// This is an unboxing cast, so a boxed int or decimal throws and is
							// reported as the generic error.
							oConvertedValue = (double)oFromValue;
						}
						break;
					case FieldValueType.NumberFieldType:
						if (oFromValue is string)
						{
							oConvertedValue = Convert.ToDouble(oFromValue as string);
						}
						else
						{
							oConvertedValue = (double)oFromValue;
						}
						break;
					case FieldValueType.DateFieldType:
						oConvertedValue = ToDateTime(oFromValue);
						break;
					case FieldValueType.DateTimeFieldType:
						oConvertedValue = ToDateTime(oFromValue);
						break;
					case FieldValueType.TimeFieldType:
						oConvertedValue = ToDateTime(oFromValue);
						break;
				}
			}
			catch (Exception)
			{
				// Any exception is reduced to this one generic message. The caught exception is
				// dropped, and oConvertedValue keeps the unconverted input.
				rstrErrorMessage = "Please enter a valid value.";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Converts an object to a time span.
		/// </summary>
		/// <param name="oSource">Object to convert.</param>
		/// <returns></returns>
		private static object ToTimeSpan(object oSource)
		{
			// Only TimeOfDay is kept, and any date part is dropped. A value that is neither
			// DateTime, string nor TimeSpan throws InvalidCastException; null (no value held) gives null.
			return oSource == null ? null : oSource is DateTime
				? ((DateTime)oSource).TimeOfDay
				: oSource is string
				? DateTime.Parse(oSource as string).TimeOfDay
				: (TimeSpan)oSource;
		}

		/// <summary>
		/// Converts a given object to a DateTime instance.
		/// </summary>
		/// <param name="oSource">Source object to convert.</param>
		/// <returns></returns>
		private static DateTime ToDateTime(object oSource)
		{
			// A TimeSpan is formatted and parsed back. A time-only string parses to the current
			// date at that time, so 13:30:00 becomes today at 13:30.
			return oSource is TimeSpan
				? Convert.ToDateTime((oSource as TimeSpan?).ToString())
				: oSource is string
				? DateTime.Parse(oSource as string)
				: (DateTime)oSource;
		}

		private static object GetDefaultValue(FieldValueType eFieldValueType)
		{
			object oDefaultValue = null;

			switch (eFieldValueType)
			{
				case FieldValueType.BooleanFieldType:
					oDefaultValue = false;
					break;
				case FieldValueType.StringFieldType:
					oDefaultValue = "";
					break;
				case FieldValueType.CurrencyFieldType:
					oDefaultValue = 0.0;
					break;
				case FieldValueType.NumberFieldType:
					oDefaultValue = 0.0;
					break;
				case FieldValueType.DateFieldType:
					// DateTime.Now is read on each call, so two calls can return different
					// defaults.
					oDefaultValue = DateTime.Now;
					break;
				case FieldValueType.DateTimeFieldType:
					oDefaultValue = DateTime.Now;
					break;
				case FieldValueType.TimeFieldType:
					// Time defaults are a string. They are turned into DateTime or TimeSpan later
					// by ToDateTime and ToTimeSpan.
					oDefaultValue = "12:00:00";
					break;
			}

			return oDefaultValue;
		}

		/// <summary>
		/// Returns the default value for this type of parameter.
		/// </summary>
		/// <returns></returns>
		private object GetDefaultValue()
		{
			return GetDefaultValue(SourceParameterFieldDefinition.ValueType);
		}

		private object GetDefaultRangeDiscreteValue()
		{
			object oDefaultDiscreteValue = null;

			// A null or empty DefaultValues falls back to the type default.
			if (SourceParameterFieldDefinition.DefaultValues != null &&
				SourceParameterFieldDefinition.DefaultValues.GetLength(0) > 0)
			{
				oDefaultDiscreteValue = SourceParameterFieldDefinition.DefaultValues[0].GetAsParameterDiscreteValue().DiscreteValue;
			}
			else
			{
				oDefaultDiscreteValue = GetDefaultValue();
			}
			return oDefaultDiscreteValue;
		}

		private object GetDefaultRangeStartValue()
		{
			object oDefaultRangeStartValue = null;

			if (SourceParameterFieldDefinition.DefaultValues != null &&
				SourceParameterFieldDefinition.DefaultValues.GetLength(0) > 0)
			{
				IParameterRangeValue iDefaultValueAsRange =
					SourceParameterFieldDefinition.DefaultValues[0].GetAsParameterRangeValue();

				// If the first default cannot be read as a range, the type default is used for the
				// start.
				oDefaultRangeStartValue = iDefaultValueAsRange == null
					? GetDefaultValue()
					: iDefaultValueAsRange.StartValue;
			}
			else
			{
				oDefaultRangeStartValue = GetDefaultValue();
			}
			return oDefaultRangeStartValue;
		}

		private object GetDefaultRangeEndValue()
		{
			object oDefaultRangeEndValue = null;

			if (SourceParameterFieldDefinition.DefaultValues != null &&
				SourceParameterFieldDefinition.DefaultValues.GetLength(0) > 0)
			{
				IParameterRangeValue iDefaultValueAsRange =
					SourceParameterFieldDefinition.DefaultValues[0].GetAsParameterRangeValue();

				// If the first default cannot be read as a range, the type default is used for the
				// end.
				oDefaultRangeEndValue = iDefaultValueAsRange == null
					? GetDefaultValue()
					: iDefaultValueAsRange.EndValue;
			}
			else
			{
				oDefaultRangeEndValue = GetDefaultValue();
			}
			return oDefaultRangeEndValue;
		}

		/// <summary>
		/// Raises PropertyChanged for which the error state has been modified.
		/// </summary>
		/// <param name="dictChangedErrors">Errors collection holding list of error messages per property,
		/// that can be either for properties currently in error or properties newly in error.</param>
		private void UpdateErrorStates(
			Dictionary<string, List<string>> dictChangedErrors)
		{
			// This runs on a later dispatcher turn. A key whose list is empty or starts with ""
			// removes that property's error. Any other list replaces it. ErrorsChanged is raised
			// for every key, so a cleared error still reaches the view.
			Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
			{
				foreach (string strPropertyNameWithError in dictChangedErrors.Keys)
				{
					List<string> foundErrors = dictChangedErrors[strPropertyNameWithError];

					if (foundErrors.Count == 0 ||
						string.IsNullOrEmpty(foundErrors[0]))
					{
						_dictPropertyErrors.Remove(strPropertyNameWithError);
					}
					else
					{
						_dictPropertyErrors[strPropertyNameWithError] = foundErrors;
					}

					RaiseErrorsChanged(strPropertyNameWithError);
				}
			}));
		}

		/// <summary>
		/// Determines wheter the string is an error message
		/// from modifying the start or end value of the range.
		/// </summary>
		/// <param name="strErrorMessage">String holding a candidate for error message.</param>
		/// <returns></returns>
		private bool IsRangeRelatedError(string strErrorMessage)
		{
			// A message is treated as range-related only if it contains "begin value", in any
			// letter case. Such messages are copied onto both the start and end fields.
			return strErrorMessage.ToLower().Contains("begin value");
		}

		/// <summary>
		/// Determines whether the given property contains a range-related error.
		/// </summary>
		/// <param name="strPropertyName"></param>
		/// <returns></returns>
		private bool IsPropertyDisplayingRangeError(string strPropertyName)
		{
			if (_dictPropertyErrors.ContainsKey(strPropertyName))
			{
				foreach (string strErrorMessage in _dictPropertyErrors[strPropertyName])
				{
					if (IsRangeRelatedError(strErrorMessage))
						return true;
				}
			}
			return false;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Parameter definition being viewed/edited in this viewmodel.
		/// </summary>
		private IParameterFieldDefinition SourceParameterFieldDefinition { get; set; }

		/// <summary>
		/// Value of the Name attribute returned from CRW.
		/// </summary>
		public string Name { get { return SourceParameterFieldDefinition.Name; } }

		/// <summary>
		/// Value of the Name attribute returned from CRW.
		/// </summary>
		public string ParameterFieldName { get { return SourceParameterFieldDefinition.ParameterFieldName; } }

		/// <summary>
		/// Value of the PromptText attribute returned from CRW.
		/// </summary>
		public string PromptText { get { return SourceParameterFieldDefinition.PromptText; } }

		/// <summary>
		/// Value of the ParameterFieldUseName attribute returned from CRW.
		/// </summary>
		public string ReportName { get { return SourceParameterFieldDefinition.ReportName; } }

		/// <summary>
		/// Native field type of the parameter.
		/// </summary>
		public FieldValueType ValueType { get { return SourceParameterFieldDefinition.ValueType; } }

		/// <summary>
		/// Discrete value holder that has been successfully converted by the parameter's native value type.
		/// </summary>
		private object ConvertedValue { get; set; }

		/// <summary>
		/// Property Name of the Value property.
		/// </summary>
		public static string ValuePropertyName
		{
			get { return "Value"; }
		}

		/// <summary>
		/// Holds the current value of the parameter;
		/// Raises property change event if the holder of the current parameter value is a UI value type,
		/// i.e., one that can be data-bound to an UI.
		/// </summary>
		public object Value
		{
			get
			{
				// Returns null for range parameters, because the discrete value is not used there.
				object sCurrentValue = null;

				if (SourceParameterFieldDefinition.DiscreteOrRangeKind !=
					ParameterDiscreteOrRangeKind.Range)
				{
					sCurrentValue = ConvertedValue;

					if (ValueType == FieldValueType.TimeFieldType)
					{
						sCurrentValue = ToTimeSpan(sCurrentValue);
					}
				}
				return sCurrentValue;
			}
			set
			{
				// Cleared first so that a failed conversion leaves no stale value behind.
				ConvertedValue = null;
				Dictionary<string, List<string>> dictChangedErrors = new Dictionary<string, List<string>>();

				if (_dictPropertyErrors.ContainsKey(ValuePropertyName))
				{
					// A list holding only "" asks UpdateErrorStates to clear this property's
					// earlier error. A later assignment to the same key replaces this request.
					dictChangedErrors[ValuePropertyName] = new List<string>() { "" };
				}

				// A discrete value cannot be set on a range parameter. The error is recorded and
				// nothing is written.
				if (SourceParameterFieldDefinition.DiscreteOrRangeKind == ParameterDiscreteOrRangeKind.Range)
				{
					// Set the value as discrete error.
					dictChangedErrors[ValuePropertyName] =
						new List<string>() { Resources.CannotSetDiscreteValueToRangeErrorMessage };
				}
				else
				{
					object oConvertedValue = null;
					string strErrorMessage = "";

					if (ConvertToParameterValueType(value,
						out oConvertedValue,
						ref strErrorMessage))
					{
						ConvertedValue = oConvertedValue;

						Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
						{
							try
							{
								SourceParameterFieldDefinition.CurrentValue = oConvertedValue;

								// Parameter Value has been successfully changed.
								// Raise event to receiver UI for updated value.
								RaisePropertyChanged(ValuePropertyName);
							}
							catch (Exception exOuter)
							{
								dictChangedErrors[ValuePropertyName] =
									new List<string>() { exOuter.Message };
							}

							UpdateErrorStates(dictChangedErrors);
						}));
					}
					else // Conversion error.
					{
						dictChangedErrors[ValuePropertyName] =
							new List<string>() { strErrorMessage };
					}
				}

				// The deferred apply and this call share one dictionary instance. Whichever runs
				// later reads whatever the dictionary holds at that moment, including messages
				// added by the deferred catch block.
				UpdateErrorStates(dictChangedErrors);
			}
		}

		/// <summary>
		/// Property Name of the Values property.
		/// </summary>
		public static string ValuesPropertyName
		{
			get { return "Values"; }
		}

		/// <summary>
		/// Current value of the parameter expressed as collection of
		/// known querying values.
		/// </summary>
		public IEnumerable<string> Values
		{
			get
			{
				// Use a loop so we can do quick pivot
				// from IEnumerator<IParameterValue> to IEnumerator<String>.
				foreach (IParameterValue iParameterValue in SourceParameterFieldDefinition.CurrentValues)
				{
					// Each current value is shown through ToString, in the order the definition
					// holds them.
					yield return iParameterValue.GetAsParameterDiscreteValue().DiscreteValue.ToString();
				}

			}
			set
			{
				Dictionary<string, List<string>> dictChangedErrors = new Dictionary<string, List<string>>();

				if (_dictPropertyErrors.ContainsKey(ValuesPropertyName))
				{
					dictChangedErrors[ValuesPropertyName] = new List<string>() { "" };
				}

				// Clear existing value/s in the parameter.
				SourceParameterFieldDefinition.ClearCurrentValues();

				// Add new values. 
				bool bIsThereErrorInValue = false;
				foreach (string strDiscreteValue in value)
				{
					object oConvertedValue = null;
					string strErrorMessage = "";

					if (ConvertToParameterValueType(strDiscreteValue,
						out oConvertedValue,
						ref strErrorMessage))
					{
						SourceParameterFieldDefinition.AddCurrentDiscreteValue(oConvertedValue);
					}
					else
					{
						bIsThereErrorInValue = true;
						dictChangedErrors[ValuesPropertyName] =
							new List<string>() { strErrorMessage };
						// Only the first conversion failure is reported, and the remaining entries
						// are not tried.
						break;
					}

				}

				// Apply current values, then raise event.
				if (!bIsThereErrorInValue)
				{
					Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
					{
						try
						{
							SourceParameterFieldDefinition.ApplyCurrentValues();

							// Parameter Value has been successfully changed.
							// Raise event to receiver UI for updated value.
							RaisePropertyChanged(ValuesPropertyName);
						}
						catch (Exception exOuter)
						{
							dictChangedErrors[ValuesPropertyName] =
								new List<string>() { exOuter.Message };
						}

						UpdateErrorStates(dictChangedErrors);
					}));
				}

				UpdateErrorStates(dictChangedErrors);
			}
		}

		/// <summary>
		/// Discrete value holder that has been successfully converted by the parameter's native value type.
		/// </summary>
		private object ConvertedRangeStartValue { get; set; }

		/// <summary>
		/// Property Name of the RangeStartValue property.
		/// </summary>
		public static string RangeStartValuePropertyName
		{
			get { return "RangeStartValue"; }
		}

		/// <summary>
		/// Holds the current start value of the parameter;
		/// Raises property change event if the holder of the current parameter value is a UI value type,
		/// i.e., one that can be data-bound to an UI.
		/// </summary>
		public object RangeStartValue
		{
			get
			{
				object sCurrentValue = null;

				// Returns null for discrete parameters, because only range parameters use a start
				// value.
				if (SourceParameterFieldDefinition.DiscreteOrRangeKind !=
					ParameterDiscreteOrRangeKind.Discrete)
				{
					sCurrentValue = ConvertedRangeStartValue;

					if (ValueType == FieldValueType.TimeFieldType)
					{
						sCurrentValue = ToTimeSpan(sCurrentValue);
					}
				}
				return sCurrentValue;
			}
			set
			{
				// Cleared first so that a failed conversion leaves null, not the previous start.
				// RangeEndValue's setter also reads this value.
				ConvertedRangeStartValue = null;
				Dictionary<string, List<string>> dictChangedErrors = new Dictionary<string, List<string>>();

				if (_dictPropertyErrors.ContainsKey(RangeStartValuePropertyName))
				{
					dictChangedErrors[RangeStartValuePropertyName] = new List<string>() { "" };
				}

				// If there is a range-start-related error in the range-end property,
				// it is no longer valid because the current focus changed to the start date/time.
				if (_dictPropertyErrors.ContainsKey(RangeEndValuePropertyName) &&
					IsPropertyDisplayingRangeError(RangeEndValuePropertyName))
				{
					dictChangedErrors[RangeEndValuePropertyName] = new List<string>() { "" };
				}

				if (SourceParameterFieldDefinition.DiscreteOrRangeKind == ParameterDiscreteOrRangeKind.Discrete)
				{
					// Set the value as discrete error.
					dictChangedErrors[RangeStartValuePropertyName] =
						new List<string> { Resources.CannotSetRangeToDiscreteValueErrorMessage };
				}
				else
				{
					object oConvertedValue = null;
					string strErrorMessage = "";

					if (ConvertToParameterValueType(value,
						out oConvertedValue,
						ref strErrorMessage))
					{
						ConvertedRangeStartValue = oConvertedValue;

						// The range pair is rebuilt from the new start and the last stored end.
						// That end is null if the last end entry failed to convert.
						SourceParameterFieldDefinition.ClearCurrentValues();
						SourceParameterFieldDefinition.AddCurrentRangeValue(ConvertedRangeStartValue,
							ConvertedRangeEndValue);

						Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
						{
							try
							{
								SourceParameterFieldDefinition.ApplyCurrentValues();

								// Parameter Value has been successfully changed.
								// Raise event to receiver UI for updated value.
								RaisePropertyChanged(RangeStartValuePropertyName);
							}
							catch (Exception exOuter)
							{
								dictChangedErrors[RangeStartValuePropertyName] =
									new List<string>() { exOuter.Message };

								// Potential error in range start value might also have significance to range end value.
								if (IsRangeRelatedError(exOuter.Message))
									dictChangedErrors[RangeEndValuePropertyName] =
										new List<string>() { exOuter.Message };
							}

							UpdateErrorStates(dictChangedErrors);
						}));
					}
					else // Conversion error.
					{
						dictChangedErrors[RangeStartValuePropertyName] =
							new List<string>() { strErrorMessage };

						if (IsRangeRelatedError(strErrorMessage))
							dictChangedErrors[RangeEndValuePropertyName] =
								new List<string>() { strErrorMessage };
					}
				}

				UpdateErrorStates(dictChangedErrors);
			}
		}

		/// <summary>
		/// Discrete value holder that has been successfully converted by the parameter's native value type.
		/// </summary>
		private object ConvertedRangeEndValue { get; set; }

		/// <summary>
		/// Property Name of the RangeEndValue property.
		/// </summary>
		public static string RangeEndValuePropertyName
		{
			get { return "RangeEndValue"; }
		}

		/// <summary>
		/// Holds the current end value of the parameter;
		/// Raises property change event if the holder of the current parameter value is a UI value type,
		/// i.e., one that can be data-bound to an UI.
		/// </summary>
		public object RangeEndValue
		{
			get
			{
				object sCurrentValue = null;

				// Returns null for discrete parameters, because only range parameters use an end
				// value.
				if (SourceParameterFieldDefinition.DiscreteOrRangeKind !=
					ParameterDiscreteOrRangeKind.Discrete)
				{
					sCurrentValue = ConvertedRangeEndValue;

					if (ValueType == FieldValueType.TimeFieldType)
					{
						sCurrentValue = ToTimeSpan(sCurrentValue);
					}
				}
				return sCurrentValue;
			}
			set
			{
				// Cleared first, so a failed conversion leaves null for the next range rebuild.
				ConvertedRangeEndValue = null;
				Dictionary<string, List<string>> dictChangedErrors = new Dictionary<string, List<string>>();

				// If there is a range-start-related error in the range-start property,
				// it is no longer valid because the current focus changed to the end date/time.
				if (_dictPropertyErrors.ContainsKey(RangeStartValuePropertyName) &&
					IsPropertyDisplayingRangeError(RangeStartValuePropertyName))
				{
					dictChangedErrors[RangeStartValuePropertyName] = new List<string>() { "" };
				}

				if (_dictPropertyErrors.ContainsKey(RangeEndValuePropertyName))
				{
					dictChangedErrors[RangeEndValuePropertyName] = new List<string>() { "" };
				}

				if (SourceParameterFieldDefinition.DiscreteOrRangeKind == ParameterDiscreteOrRangeKind.Discrete)
				{
					// Set the value as discrete error.
					dictChangedErrors[RangeEndValuePropertyName] =
						new List<string> { Resources.CannotSetRangeToDiscreteValueErrorMessage };
				}
				else
				{
					object oConvertedValue = null;
					string strErrorMessage = "";


					if (ConvertToParameterValueType(value,
						out oConvertedValue,
						ref strErrorMessage))
					{
						ConvertedRangeEndValue = oConvertedValue;

						// The range pair is rebuilt from the stored start and the new end.
						SourceParameterFieldDefinition.ClearCurrentValues();
						SourceParameterFieldDefinition.AddCurrentRangeValue(ConvertedRangeStartValue,
							ConvertedRangeEndValue);

						Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
						{
							try
							{
								SourceParameterFieldDefinition.ApplyCurrentValues();

								// Parameter Value has been successfully changed.
								// Raise event to receiver UI for updated value.
								RaisePropertyChanged(RangeEndValuePropertyName);
							}
							catch (Exception exOuter)
							{
								// Potential error in range end value might also have significance to range start value.
								if (IsRangeRelatedError(exOuter.Message))
									dictChangedErrors[RangeStartValuePropertyName] =
										new List<string>() { exOuter.Message };

								dictChangedErrors[RangeEndValuePropertyName] =
									new List<string>() { exOuter.Message };
							}

							UpdateErrorStates(dictChangedErrors);
						}));
					}
					else // Conversion error.
					{
						if (IsRangeRelatedError(strErrorMessage))
							dictChangedErrors[RangeStartValuePropertyName] =
								new List<string>() { strErrorMessage };

						dictChangedErrors[RangeEndValuePropertyName] =
							new List<string>() { strErrorMessage };
					}
				}

				UpdateErrorStates(dictChangedErrors);
			}
		}

		/// <summary>
		/// Default value/s of the parameter.
		/// </summary>
		public IEnumerable<object> DefaultValues
		{
			get
			{
				// Use a loop so we can do quick pivot
				// from IEnumerator<IParameterValue> to IEnumerator<Object>.
				foreach (IParameterValue iParameterValue in SourceParameterFieldDefinition.DefaultValues)
				{
					IParameterDiscreteValue iParameterAsDiscreteValue = iParameterValue.GetAsParameterDiscreteValue();

					if (iParameterAsDiscreteValue != null)
					{
						object sConvertedValue;
						string strNotUsed = "";

						// Defaults that fail conversion are skipped without any error. Defaults
						// that cannot be read as discrete values are skipped as well.
						if (ConvertToParameterValueType(iParameterAsDiscreteValue.DiscreteValue,
							out sConvertedValue,
							ref strNotUsed))
						{
							// Time defaults are returned as TimeSpan, to match the Value getter.
							if (ValueType == FieldValueType.TimeFieldType)
							{
								sConvertedValue = ToTimeSpan(sConvertedValue);
							}

							yield return sConvertedValue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines if the particular parameter is in-use.
		/// </summary>
		public bool InUse { get { return SourceParameterFieldDefinition.InUse; } }

		/// <summary>
		/// Determines if the particular parameter is editable.
		/// </summary>
		public bool IsEditable { get { return SourceParameterFieldDefinition.EnableAllowEditingDefaultValue; } }

		/// <summary>
		/// Determines if the parameter has a Range value.
		/// </summary>
		public bool IsRange
		{
			get
			{
				return SourceParameterFieldDefinition.DiscreteOrRangeKind ==
					ParameterDiscreteOrRangeKind.Range;
			}
		}

		/// <summary>
		/// Retrieves the lookup formula name.
		/// </summary>
		/// <param name="rstrFoundFormulaName"></param>
		/// <returns></returns>
		public bool GetTSRangeLookupCriteriaFormulaName(ref string rstrFoundFormulaName)
		{
			return TSRangeParameterInfo.GetTSRangeLookupCriteriaFormulaName(
				ParameterFieldName, ref rstrFoundFormulaName);
		}

		/// <summary>
		/// Determines if the parameter is a TSLookup selection parameter.
		/// </summary>
		public bool IsTSRange
		{
			// Decided only from ParameterFieldName.
			get { return TSRangeParameterInfo.IsTSRangeParameterName(ParameterFieldName); }
		}

		/// <summary>
		/// Determines whether the parameter allow multiple values.
		/// </summary>
		public bool EnableAllowMultipleValue
		{
			get { return SourceParameterFieldDefinition.EnableAllowMultipleValue; }
		}

		#endregion

		#region INotifyDataErrorInfo Members

		/// <summary>
		/// Raised when the error state of a property has been modified.
		/// </summary>
		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

		/// <summary>
		/// Determines if the Parameter Field has current errors.
		/// </summary>
		public bool HasErrors
		{
			// Counts the properties that currently hold an error, not the individual messages.
			get { return _dictPropertyErrors.Count > 0; }
		}

		/// <summary>
		/// Notifies the view that the property has modified its error state.
		/// </summary>
		/// <param name="strPropertyName"></param>
		private void RaiseErrorsChanged(string strPropertyName)
		{
			if (ErrorsChanged != null)
				ErrorsChanged(this,
					new DataErrorsChangedEventArgs(strPropertyName));
		}

		/// <summary>
		/// Retrieves all error messages for the property.
		/// </summary>
		/// <param name="strPropertyName">Property name.</param>
		/// <returns></returns>
		public IEnumerable GetErrors(string strPropertyName)
		{
			List<string> lstErrorMessages = null;

			_dictPropertyErrors.TryGetValue(strPropertyName, out lstErrorMessages);

			// Returns null when the property has no recorded errors.
			return lstErrorMessages;
		}

		#endregion
	}
}

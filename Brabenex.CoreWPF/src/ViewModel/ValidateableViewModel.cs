/*
 * Base view model that collects validation rules as pairs of error check and message, and reports
 * them through IDataErrorInfo and summary properties. Rules are evaluated each time an error is
 * requested, so results follow the current property values without any refresh step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace Brabenex.ViewModel
{
	public class ValidateableViewModel : ViewModelBase, IDataErrorInfo
	{
		private class ValidationRule
		{
			public string PropertyName { get; set; }
			public Func<bool> IsInErrorState { get; set; }
			public Func<string> ErrorMessage { get; set; }
		}

		/// <summary>
		/// Rules keep the order in which they were added; a null PropertyName marks a rule for the
		/// object as a whole.
		/// </summary>
		private List<ValidationRule> validationRules = new List<ValidationRule>();

		protected void AddValidationRule(string propertyName, Func<bool> isInErrorState, string errorMessage)
		{
			AddValidationRuleEx(propertyName, isInErrorState, () => errorMessage);
		}

		protected void AddValidationRuleEx(string propertyName, Func<bool> isInErrorState, Func<string> errorMessage)
		{
			validationRules.Add(new ValidationRule
			                    	{PropertyName = propertyName, IsInErrorState = isInErrorState, ErrorMessage = errorMessage});
		}

		protected void AddValidationRule(Func<bool> isInErrorState, string errorMessage)
		{
			AddValidationRule(null, isInErrorState, errorMessage);
		}

		protected void AddValidationRuleEx(Func<bool> isInErrorState, Func<string> errorMessage)
		{
			AddValidationRuleEx(null, isInErrorState, errorMessage);
		}

		public IEnumerable<string> Errors
		{
			get { return validationRules.Where(r => r.IsInErrorState()).Select(r => r.ErrorMessage()); }
		}

		public bool HasErrors
		{
			get { return validationRules.Any(r => r.IsInErrorState()); }
		}

		public string AllErrors
		{
			// Each message gets a period unless it already ends with . ! or ?, so "Name is
			// required" becomes "Name is required."; messages are joined with line feeds.
			get { return string.Join("\n", Errors.Select(e => e.EndsWith(".") || e.EndsWith("!") || e.EndsWith("?") ? e : (e + ".")).ToArray()); }
		}

		#region IDataErrorInfo members

		string IDataErrorInfo.Error
		{
			get
			{
				// Only rules without a property name appear here, while Errors and HasErrors cover
				// every rule.
				var messages = validationRules.Where(r => r.PropertyName == null && r.IsInErrorState()).Select(r => r.ErrorMessage()).ToArray();
				return string.Join("\n", messages);
			}
		}

		string IDataErrorInfo.this[string columnName]
		{
			get
			{
				// When several rules for a property fail, only the earliest added is reported;
				// null means the property is valid.
				var rule = validationRules.FirstOrDefault(r => r.PropertyName == columnName && r.IsInErrorState());
				return rule == null ? null : rule.ErrorMessage();
			}
		}

		#endregion
	}
}

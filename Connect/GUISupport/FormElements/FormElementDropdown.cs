/*
 * A form dropdown whose selected index is a reactive property and whose Content is the text of the
 * selected option, or empty when the index is out of range. A value can be set as option text or
 * as an index. FromEnum builds a translated dropdown that writes each selection back to an enum
 * setting.
 */
using System;
using System.Linq;
using Connect.Translation;
using UniRx;

namespace Connect.GUISupport.FormElements {
	public class FormElementDropdown : FormElement
	{
		public IReadOnlyReactiveProperty<string[]> Options { get; }

		public ReactiveProperty<int> SelectedOption { get; }

		public override IReadOnlyReactiveProperty<string> Content { get; }

		/// <summary>Selects an option by its text or by its index; refuses anything else.</summary>
		public override bool TrySetValue(string stringValue)
		{
			var options = Options.Value;
			var index = Array.IndexOf(options, stringValue);
			// An option's own text wins over its index: with options "1" and "2", the value "1"
			// selects index 0, not 1.
			if (index < 0 && !(int.TryParse(stringValue, out index) && index >= 0 && index < options.Length))
				return false;
			SelectedOption.Value = index;
			return true;
		}

		public FormElementDropdown(string[] options, int selectedOption = 0)
			: this(options, new ReactiveProperty<int>(selectedOption))
		{
		}

		public FormElementDropdown(string[] options, ReactiveProperty<int> selectedOption)
			: this(new ReactiveProperty<string[]>(options), selectedOption)
		{
		}

		public FormElementDropdown(IReadOnlyReactiveProperty<string[]> options, ReactiveProperty<int> selectedOption) {
			Options = options;
			SelectedOption = selectedOption;
			Content = options.CombineLatest(selectedOption, (o, i) => i >= 0 && i < o.Length ? o[i] : "").ToReactiveProperty();
		}

		/// <summary>A dropdown of the enum's values (translated as FormElementDropdownEnum.Value) bound to the setting.</summary>
		public static FormElementDropdown FromEnum<TEnum>(ReactiveProperty<TEnum> setting) where TEnum : struct
		{
			// Distinct drops enum members that share a value, so that dropdown indices line up
			// with setting values.
			var values = ((TEnum[]) Enum.GetValues(typeof(TEnum))).Distinct().ToArray();
			var dropdown = new FormElementDropdown(
				values.Select(v => Translator.tr($"FormElementDropdownEnum.{v}")).ToArray(),
				Array.IndexOf(values, setting.Value));
			dropdown.SelectedOption.Where(i => i >= 0).Subscribe(i => setting.Value = values[i]);
			return dropdown;
		}
	}
}

using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LANLALOR.CodeAPI.DBControls
{
	/// <summary>
	/// DBTextBox whose text is checked against a regular expression and whose input is limited to ValidCharacters.
	/// </summary>
	public class DBTextBoxRegex : DBTextBox
	{
		public enum Patterns { All, RegexPattern }

		private Patterns _pattern = Patterns.All;
		private string _patternString = "";
		private string _validCharacters = "";

		public DBTextBoxRegex()
		{
			TextChanged += delegate { CheckPattern(); };
		}

		public Patterns Pattern
		{
			get { return _pattern; }
			set { _pattern = value; CheckPattern(); }
		}

		public string PatternString
		{
			get { return _patternString; }
			set { _patternString = value ?? ""; CheckPattern(); }
		}

		/// <summary>
		/// Characters that may be typed; empty allows any.
		/// </summary>
		public string ValidCharacters
		{
			get { return _validCharacters; }
			set { _validCharacters = value ?? ""; }
		}

		private void CheckPattern()
		{
			_isValid = _pattern == Patterns.All || Regex.IsMatch(Text, _patternString);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			char c = CharacterCasing == CharacterCasing.Upper ? char.ToUpper(e.KeyChar) : CharacterCasing == CharacterCasing.Lower ? char.ToLower(e.KeyChar) : e.KeyChar;
			if (_validCharacters.Length > 0 && !char.IsControl(c) && _validCharacters.IndexOf(c) < 0)
				e.Handled = true;
			base.OnKeyPress(e);
		}
	}
}

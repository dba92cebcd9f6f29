using System;
using System.Text.RegularExpressions;

namespace Vortex.SceneGraph.CSS
{
	/// <summary>
	/// Reads CSS text into a style sheet: rules of one or more selectors (<c>*</c>, <c>Type</c>,
	/// <c>#id</c>, <c>.class</c>, <c>Type.class</c>, each with an optional <c>:state</c>) and
	/// declarations <c>name: value;</c> of registered properties, optionally <c>!important</c>.
	/// A value's importance follows the cascade order of the selectors, so that a more specific
	/// rule wins a merge, a rule for a state wins over the same selector's rule without one, and
	/// an important declaration wins over all of them.
	/// </summary>
	internal class CssParser
	{
		private const string IMPORTANT = "!important";
		private const uint IMPORTANT_BONUS = 0x10000;

		private static readonly Regex CommentPattern = new Regex(@"/\*.*?\*/", RegexOptions.Singleline);
		private static readonly Regex RulePattern = new Regex(@"([^{}]*)\{([^{}]*)\}");
		private static readonly Regex SelectorPattern = new Regex(@"^(\*|#[\w-]+|\.[\w-]+|[A-Za-z_]\w*(\.[\w-]+)?)(:(\w+))?$");

		private readonly StyleSheet _styleSheet;

		public CssParser(StyleSheet styleSheet)
		{
			if (null == styleSheet) throw new ArgumentNullException("styleSheet");
			_styleSheet = styleSheet;
		}

		/// <exception cref="StyleSheetException">The text is not valid CSS of registered properties.</exception>
		public void Parse(string cssText)
		{
			string text = CommentPattern.Replace(cssText, " ");
			Match rule = RulePattern.Match(text);
			int end = 0;
			for (; rule.Success; rule = rule.NextMatch())
			{
				if (text.Substring(end, rule.Index - end).Trim().Length > 0 || rule.Groups[1].Value.Trim().Length == 0)
				{
					throw new StyleSheetException("CSS rule without a selector near '{0}'", rule.Value.Trim());
				}
				foreach (string selector in rule.Groups[1].Value.Split(','))
				{
					ParseRule(selector.Trim(), rule.Groups[2].Value);
				}
				end = rule.Index + rule.Length;
			}
			if (text.Substring(end).Trim().Length > 0)
			{
				throw new StyleSheetException("Unexpected CSS text '{0}'", text.Substring(end).Trim());
			}
		}

		private void ParseRule(string selector, string declarations)
		{
			Match match = SelectorPattern.Match(selector);
			if (!match.Success) throw new StyleSheetException("Invalid CSS selector '{0}'", selector);

			string entity = match.Groups[1].Value;
			StyleState state = StyleState.Undefined;
			if (match.Groups[4].Success && !Enum.TryParse(match.Groups[4].Value, true, out state))
			{
				throw new StyleSheetException("Unknown state '{0}' in CSS selector '{1}'", match.Groups[4].Value, selector);
			}

			// Cascade rank: '*', Type, #id, .class, Type.class.
			uint rank = entity == StyleSheet.ALL_SELECTOR ? 1u
				: entity.StartsWith(StyleSheet.ID_PREFIX) ? 3u
				: entity.StartsWith(StyleSheet.TYPE_CLASSNAME_SEPARATOR) ? 4u
				: entity.Contains(StyleSheet.TYPE_CLASSNAME_SEPARATOR) ? 5u
				: 2u;
			uint importance = rank * 2 + (state == StyleState.Undefined ? 0u : 1u);

			StyleValueSet values = _styleSheet.GetOrCreateEntity(entity).GetOrCreateStateValueSet(state);
			foreach (string declaration in declarations.Split(';'))
			{
				if (declaration.Trim().Length == 0) continue;

				int colon = declaration.IndexOf(':');
				if (colon <= 0) throw new StyleSheetException("Invalid CSS declaration '{0}' in '{1}'", declaration.Trim(), selector);

				var key = new StyleKey(declaration.Substring(0, colon).Trim());
				string value = declaration.Substring(colon + 1).Trim();
				bool important = value.EndsWith(IMPORTANT, StringComparison.OrdinalIgnoreCase);
				if (important) value = value.Substring(0, value.Length - IMPORTANT.Length).Trim();

				values[key] = new StyleValue(_styleSheet.ResolveValue(key, value), importance + (important ? IMPORTANT_BONUS : 0u));
			}
		}
	}
}

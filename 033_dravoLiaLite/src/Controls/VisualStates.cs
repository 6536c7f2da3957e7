/*
 * String names for an Active/Inactive visual-state pair and the ActiveStates group that contains
 * them.
 */
using System.Windows;

namespace dravoLia.Lite.Controls
{
		public static class VisualStates
		{
				public const string StateActive = "Active";
				public const string StateInactive = "Inactive";

				public const string GroupActive = "ActiveStates";
		}
}

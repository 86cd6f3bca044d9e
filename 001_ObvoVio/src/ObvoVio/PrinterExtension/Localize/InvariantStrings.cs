/*
 * Converts printer option values between fixed invariant keys and the text shown for the current
 * culture, using lists of pairs that match each key to a string id resolved through
 * CultureManager.Get. Invariant turns display text back into its key, and Localized turns a key
 * into display text. Both scan a list in order, return the first match, and hand back their input
 * unchanged when nothing matches. Most lists are built on first access and then reused, while the
 * one-entry and empty lists are created with the class.
 */
using System;
using System.Collections.Generic;
using static ObvoVio.PrinterExtension.Localize.StringIds;

namespace ObvoVio.PrinterExtension.Localize
{
    public static class InvariantStrings
	{
		/// <summary>
		/// Resolves each pair's id to text through CultureManager.Get and compares it with
		/// Localized, ignoring case under the invariant culture. For example, with
		/// DefaultInvariantStringList, text equal to whatever Get returns for
		/// Orientation_Landscape_Name gives back "Landscape". Localized must be non-null whenever
		/// the list has entries, because Equals is called on it.
		/// </summary>
		public static string Invariant(string Localized, List<KeyValuePair<string, StringId>> invariantStringList)
		{
			foreach (KeyValuePair<string, StringId> kvPair in invariantStringList)
			{
				// The id is resolved again on each call, so the comparison uses the culture that
				// is current at that moment. If two ids resolve to the same text, the earlier
				// pair's key is returned.
				if (Localized.Equals(CultureManager.Get(kvPair.Value), StringComparison.InvariantCultureIgnoreCase ))
				{
					return kvPair.Key;
				}
			}
			// Text that matches no entry, such as a value that never came from this list, passes
			// through as-is.
			return Localized;
		}

		/// <summary>
		/// Matches the given key against each pair's key, ignoring case, so "landscape" finds the
		/// "Landscape" pair and returns the current culture's text for Orientation_Landscape_Name.
		/// Invariant must be non-null whenever the list has entries.
		/// </summary>
		public static string Localized(string Invariant, List<KeyValuePair<string, StringId>> invariantStringList)
		{
			foreach (KeyValuePair<string, StringId> kvPair in invariantStringList)
			{
				if (Invariant.Equals(kvPair.Key, StringComparison.InvariantCultureIgnoreCase) )
				{
					return CultureManager.Get(kvPair.Value);
				}
			}
			// An unknown key is returned unchanged, so callers still get a displayable value.
			return Invariant;
		}

		/// <summary>
		/// Stays null until the property below is first read.
		/// </summary>
		private static List<KeyValuePair<string, StringId>> _DefaultInvariantStringList = null;
		/// <summary>
		/// Built on first read, after which the same list instance is returned on every read. Any
		/// change a caller makes to it is therefore seen by all later callers.
		/// </summary>
		public static List<KeyValuePair<string, StringId>> DefaultInvariantStringList
		{
			get
			{
				if (_DefaultInvariantStringList == null)
				{
					// Keys are compared without case in Localized, so no two keys here should
					// differ only by case, or only the first one would ever be reached.
					_DefaultInvariantStringList = new List<KeyValuePair<string, StringId>>
					{
						new KeyValuePair<string, StringId>("Default", StringIds.Generic_Default),
						new KeyValuePair<string, StringId>("Off", StringIds.Generic_Off),
						new KeyValuePair<string, StringId>("On", StringIds.Generic_On),
						new KeyValuePair<string, StringId>("Landscape", StringIds.Orientation_Landscape_Name),
						new KeyValuePair<string, StringId>("Portrait", StringIds.Orientation_Portrait_Name),
						new KeyValuePair<string, StringId>("ReverseLandscape", StringIds.Orientation_ReverseLandscape_Name),
						new KeyValuePair<string, StringId>("ReversePortrait", StringIds.Orientation_ReversePortrait_Name),
						new KeyValuePair<string, StringId>("Bond", StringIds.Media_Bond_Name),
						new KeyValuePair<string, StringId>("Film", StringIds.Media_Film_Name),
						new KeyValuePair<string, StringId>("Vellum", StringIds.Media_Vellum_Name),
						new KeyValuePair<string, StringId>("BlackWhite", StringIds.ColorMode_BlackWhite_Name),
						new KeyValuePair<string, StringId>("Gray", StringIds.ColorMode_Gray_Name),
						new KeyValuePair<string, StringId>("Color", StringIds.ColorMode_Color_Name),
						new KeyValuePair<string, StringId>("NoneAvailable",StringIds.ColorMode_NoneAvailable_Name),
						new KeyValuePair<string, StringId>("Top", StringIds.ExitTray_Top_Name),
						new KeyValuePair<string, StringId>("Rear", StringIds.ExitTray_Rear_Name),
						new KeyValuePair<string, StringId>("Front", StringIds.ExitTray_Front_Name),
						new KeyValuePair<string, StringId>("Below", StringIds.ExitTray_Below_Name),
						new KeyValuePair<string, StringId>("Left", StringIds.Alignment_Left_Name),
						new KeyValuePair<string, StringId>("Center", StringIds.Alignment_Center_Name),
						new KeyValuePair<string, StringId>("Right", StringIds.Alignment_Right_Name),
						new KeyValuePair<string, StringId>("CAD", StringIds.PrintQualityPreset_Cad_Name),
						new KeyValuePair<string, StringId>("Line", StringIds.PrintQualityPreset_Line_Name),
						new KeyValuePair<string, StringId>("Quality", StringIds.PrintQualityPreset_Quality_Name),
						new KeyValuePair<string, StringId>("Draft", StringIds.PrintQuailityPreset_Draft_Name),
						new KeyValuePair<string, StringId>("Photo", StringIds.PrintQualityPreset_Photo_Name),
						new KeyValuePair<string, StringId>("Graphics", StringIds.PrintQualityPreset_Graphics_Name),
					};
				}
				return _DefaultInvariantStringList;
			}
		}

		/// <summary>
		/// Holds only the "Default" pair, so translating against this list affects the Default
		/// option alone and passes every other value through.
		/// </summary>
		public static readonly List<KeyValuePair<string, StringId>> CheckForDefaultOption = new List<KeyValuePair<string, StringId>>
		{
			new KeyValuePair<string, StringId>("Default", StringIds.Generic_Default)
		};

		/// <summary>
		/// The key contains a space, so the stored value must be exactly "No Stamp", ignoring case,
		/// to be localized.
		/// </summary>
		public static readonly List<KeyValuePair<string, StringId>> CheckForNoStampOption = new List<KeyValuePair<string, StringId>>
		{
			new KeyValuePair<string, StringId>("No Stamp", StringIds.StampPreset_NoStamp_Name)
		};

		private static List<KeyValuePair<string, StringId>> _AccountingInvariantStringList = null;
		public static List<KeyValuePair<string, StringId>> AccountingInvariantStringList
		{
			get
			{
				if (_AccountingInvariantStringList == null)
				{
					// Maps accounting field keys to tile header ids, so the header text doubles as
					// the display name for each field.
					_AccountingInvariantStringList = new List<KeyValuePair<string, StringId>>
					{
						 new KeyValuePair<string, StringId>("Username", StringIds.Tile_JobOwner_Header),
						 new KeyValuePair<string, StringId>("Project", StringIds.Tile_Project_Header),
						 new KeyValuePair<string, StringId>("Department", StringIds.Tile_Department_Header)
				    };
				}
				return _AccountingInvariantStringList;
			}
		}

		private static List<KeyValuePair<string, StringId>> _MarginInvariantStringList = null;
		public static List<KeyValuePair<string, StringId>> MarginInvariantStringList
		{
			get
			{
				if (_MarginInvariantStringList == null)
				{
					_MarginInvariantStringList = new List<KeyValuePair<string, StringId>>
					{
						new KeyValuePair<string, StringId>("None", StringIds.Margin_None_Name),
						new KeyValuePair<string, StringId>("ShrinkImage", StringIds.Margin_ShrinkImage_Name),
						new KeyValuePair<string, StringId>("ClipImage", StringIds.Margin_ClipImage_Name),
						new KeyValuePair<string, StringId>("ExpandPage", StringIds.Margin_ExpandPage_Name)
					};
				}
				return _MarginInvariantStringList;
			}
		}

		private static List<KeyValuePair<string, StringId>> _RemoveBorderInvariantStringList = null;
		public static List<KeyValuePair<string, StringId>> RemoveBorderInvariantStringList
		{
			get
			{
				if (_RemoveBorderInvariantStringList == null)
				{
					// "Off" uses the same Generic_Off id as DefaultInvariantStringList, so both
					// lists translate it to the same text.
					_RemoveBorderInvariantStringList = new List<KeyValuePair<string, StringId>>
					{
						new KeyValuePair<string, StringId>("Off", StringIds.Generic_Off),
						new KeyValuePair<string, StringId>("TrailingEdge", StringIds.RemoveBorder_TrailingEdge_Name),
						new KeyValuePair<string, StringId>("AllEdges", StringIds.RemoveBorder_AllEdges_Name)
					};
				}
				return _RemoveBorderInvariantStringList;
			}
		}

		private static List<KeyValuePair<string, StringId>> _FolderInvariantStringList = null;
		public static List<KeyValuePair<string, StringId>> FolderInvariantStringList
		{
			get
			{
				if (_FolderInvariantStringList == null)
				{
					// Keys here contain a space ("No Folder"), like the stamp list above.
					_FolderInvariantStringList = new List<KeyValuePair<string, StringId>>
					{
						new KeyValuePair<string, StringId>("No Folder", StringIds.FoldingPreset_NoFolding_Name),
						new KeyValuePair<string, StringId>("Folding", StringIds.FoldingPreset_DoFolding_Name)
					};
				}
				return _FolderInvariantStringList;
			}
		}

		private static List<KeyValuePair<string, StringId>> _MediaSourceInvariantStringList = null;
		public static List<KeyValuePair<string, StringId>> MediaSourceInvariantStringList
		{
			get
			{
				if (_MediaSourceInvariantStringList == null)
				{
					// "Default" is paired with MediaSource_Auto_Name, not Generic_Default.
					// Localized("Default", this list) therefore yields the auto-source text, and
					// Invariant of that text yields "Default".
					_MediaSourceInvariantStringList = new List<KeyValuePair<string, StringId>>
					{
						new KeyValuePair<string, StringId>("Default", StringIds.MediaSource_Auto_Name),
						new KeyValuePair<string, StringId>("Roll", StringIds.MediaSource_Roll_Name),
						new KeyValuePair<string, StringId>("ByPass", StringIds.MediaSource_ByPass_Name),
						new KeyValuePair<string, StringId>("Cassette", StringIds.MediaSource_Cassette_Name)
					};
				}
				return _MediaSourceInvariantStringList;
			}
		}

		private static List<KeyValuePair<string, StringId>> _SeparatorInvariantStringList = null;
		public static List<KeyValuePair<string, StringId>> SeparatorInvariantStringList
		{
			get
			{
				if (_SeparatorInvariantStringList == null)
				{
					// "None" also appears in the margin list but with a different id, so the list
					// passed in decides which text a shared key becomes.
					_SeparatorInvariantStringList = new List<KeyValuePair<string, StringId>>
					{
						new KeyValuePair<string, StringId>("None", StringIds.Separator_None_Name),
						new KeyValuePair<string, StringId>("Job", StringIds.Separator_Job_Name),
						new KeyValuePair<string, StringId>("Set", StringIds.Separator_Set_Name),
						new KeyValuePair<string, StringId>("JobSet", StringIds.Separator_JobSet_Name)
					};
				}
				return _SeparatorInvariantStringList;
			}
		}
		/// <summary>
		/// With no entries, the loops in both methods never run. Every input, null included, is
		/// returned unchanged.
		/// </summary>
		public static readonly List<KeyValuePair<string, StringId>> NullInvariantStringList = new List<KeyValuePair<string, StringId>>
		{
			//empty List
		};
	}
}

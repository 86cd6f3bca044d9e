using System.Collections.Generic;
using ObvoVio.PrinterExtension.Lib.Types;

namespace ObvoVio.PrintTicket
{
	public static class FeatureDefaults
	{
		class MinimalPrintSchemaOption : IPrintSchemaOption
		{
			public MinimalPrintSchemaOption (string name)
			{
				Name = name;
			}
			public bool Selected { get; private set; } = true;
			public string DisplayName { get; private set; } = "";
			public string Name { get; private set; } = "";
			public string XmlNamespace { get; private set; } = "";
			public PrintSchemaConstrainedSetting Constrained { get; private set; }
		}

		/// <summary>
		/// This list should contain PrintSchemaOptions that correspond with an entry in the
		/// ObvoVio.PrinterExtension.Lib.PrintCapability's FeatureWithOptions property.
		/// 
		/// This represents the maximum set of capabilities we can present to the user, and all the
		/// information we have on the capability. It is safe to assume the a FeatureDefaults
		/// object will complete any PrintSchemaOptions object given to us (i.e. their Name member
		/// will be set to a valid string.)
		/// </summary>
		/// <param name="featureName"></param>
		/// <returns></returns>
		public static IEnumerable<IPrintSchemaOption> DefaultOptions (string featureName)
		{
			var result = new List<IPrintSchemaOption>();

			switch (featureName)
			{
				case "PageMediaSize":
					result.Add(new MinimalPrintSchemaOption("PSCustomMediaSize"));
					result.Add(new MinimalPrintSchemaOption("ANSI_B_11x17"));
					break;
				case "PageOrientation":
					result.Add(new MinimalPrintSchemaOption("Portrait"));
					result.Add(new MinimalPrintSchemaOption("Landscape"));
					result.Add(new MinimalPrintSchemaOption("ReversePortrait"));
					result.Add(new MinimalPrintSchemaOption("ReverseLandscape"));
					break;
				case "DocumentCollate":
					result.Add(new MinimalPrintSchemaOption("Collated"));
					result.Add(new MinimalPrintSchemaOption("NotCollated"));
					break;
			}

			return result;
		}
	}
}

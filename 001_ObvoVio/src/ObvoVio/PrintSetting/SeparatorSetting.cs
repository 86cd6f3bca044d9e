/*
 * Offers four fixed separator choices; IsJob and IsSet test by substring, so "JobSet" makes both
 * true and "None" makes neither true.
 */
using System.Collections.Generic;

namespace ObvoVio.PrintSetting
{
    public class SeparatorSetting : StringListSetting
    {
        public SeparatorSetting() : base("Separator", "")
        {
        }

        public override List<string> Options => new List<string>
        {
            "None",
            "Job",
            "Set",
            "JobSet"
        };

        public bool IsJob => DisplaySetting.Contains("Job");

        public bool IsSet => DisplaySetting.Contains("Set");
    }
}

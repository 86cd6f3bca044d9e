/*
 * Builds a fixed lookup table that pairs single-character codes with longer setting value strings,
 * such as orientations, color modes, media types and tray positions. All the work happens in the
 * constructor, which adds 51 pairs in one pass: lowercase a to z, then uppercase A to Y.
 */
namespace ObvoVio.DataMaps
{
    public class SettingsCompressionMap : KeyValueMap<string, string>
    {
        public SettingsCompressionMap()
        {
            // Append to this dictionary and don't reuse keys.
            this.Add("a", "Off");
            this.Add("b", "On");
            this.Add("c", "Default");
            this.Add("d", "None");
            this.Add("e", "Auto");

            this.Add("f", "Administrator");
            this.Add("g", "Service");
            this.Add("h", "User");

            this.Add("i", "No Stamp");
            this.Add("j", "Confidential");
            this.Add("k", "Demo");

            this.Add("l", "Landscape");
            this.Add("m", "Portrait");
            this.Add("n", "ReverseLandscape");
            this.Add("o", "ReversePortrait");

            this.Add("p", "BlackWhite");
            this.Add("q", "Gray");
            this.Add("r", "Color");

            this.Add("s", "CAD");
            this.Add("t", "Line");

            this.Add("u", "Quality");
            this.Add("v", "Draft");
            this.Add("w", "Photo");
            this.Add("x", "Graphics");

            this.Add("y", "TrailingEdge");
            this.Add("z", "AllEdges");

            this.Add("A", "Bond");
            this.Add("B", "Film");
            this.Add("C", "Vellum");
            this.Add("D", "Roll");

            this.Add("E", "ByPass");
            this.Add("F", "Cassette");

            this.Add("G", "Left");
            this.Add("H", "Center");
            this.Add("I", "Right");
            this.Add("J", "Top");
            this.Add("K", "Rear");
            this.Add("L", "Front");
            this.Add("M", "Below");

            this.Add("N", "Reverse");

            this.Add("O", "Job");
            this.Add("P", "Set");
            this.Add("Q", "JobSet");

            // The ampersands and percent signs are part of the stored text; nothing here expands
            // %USERNAME% into an actual name.
            this.Add("R", "&Custom&");
            this.Add("S", "%USERNAME%");

            this.Add("T", "No Folder");

            this.Add("U", "Folding");
            // Lowercase public is an ordinary value string here, unrelated to the C# keyword.
            this.Add("V", "public");

            this.Add("W", "ShrinkImage");
            this.Add("X", "ClipImage");
            this.Add("Y", "ExpandPage");
        }

    }
}

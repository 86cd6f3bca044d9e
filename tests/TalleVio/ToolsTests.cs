/*
 * Tests two helpers from Tools: GetMemberName, which names the member or method at the top of a
 * lambda body, and extraction of the embedded driver package into the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TalleVio;
using Xunit;

namespace Tests.TalleVio
{
    public class ToolsTests
    {
        [Fact]
        public void GetMemberName_NamesTheMemberOrMethodOfTheLambdaBody()
        {
            var list = new List<int>();
            Assert.Equal("Count", Tools.GetMemberName(() => list.Count));
            Assert.Equal("Count", Tools.GetMemberName<List<int>, int>(x => x.Count));
            Assert.Equal("ToArray", Tools.GetMemberName<List<int>, int[]>(x => x.ToArray()));
            // The cast to object wraps the member access in a conversion node, so the body is
            // neither a member access nor a call and GetMemberName throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Tools.GetMemberName<List<int>, object>(x => (object)x.Count));
        }

        [Fact]
        public async Task ExtractDriverFromAssembly_UnpacksTheDriverPackageIntoTheTempFolder()
        {
            string inf = Path.Combine(Path.GetTempPath(), "TalleVio", "ObvoVio.inf");
            // Any earlier copy of the inf is deleted first, so finding it afterwards proves this
            // run extracted it.
            if (File.Exists(inf))
                File.Delete(inf);

            Assert.True(await Tools.PrinterDriverOperations.ExtractDriverFromAssemblyAsync());

            Assert.True(File.Exists(inf));
            Assert.Contains("\"DORRELOR System K V4\"", File.ReadAllText(inf));
            // After extraction no zip is left in the temp folder.
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "DRIVER.zip")));
        }
    }
}

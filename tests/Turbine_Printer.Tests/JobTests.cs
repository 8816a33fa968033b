/*
 * Checks how Job builds job_name from the file name: it drops the extension, turns spaces into
 * underscores and cuts the name to 60 characters.
 */
using Models;
using Xunit;

namespace Turbine_Printer.Tests
{
    public class JobTests
    {
        [Fact]
        public void JobNameIsFileNameWithoutExtensionSpacesAndPast60Characters()
        {
            Assert.Equal("My_Shirt_Front", NewJob("My Shirt Front.png").job_name);
            var longName = new string('a', 59) + "bcdef";
            // A 64-character name is cut to 59 a's plus "b", which is 60 characters.
            Assert.Equal(new string('a', 59) + "b", NewJob(longName + ".png").job_name);
        }

        private static Job NewJob(string file_name)
        {
            return new Job("1", file_name, "", "", "", "", "", "", false, false, false, "1", "", "", "");
        }
    }
}

/*
 * Tests that values added as a string, a bool and a double survive a Save and Read through a
 * temporary file, that a missing file reads as null, and that absent keys fall back to null, false
 * and 0.
 */
using System;
using System.IO;
using Xunit;

namespace DrateVan.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void SaveThenRead_GivesBackStringBoolAndDouble()
        {
            // A fresh GUID name keeps runs from sharing a file, and finally deletes it even when
            // an assert fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".conf");
            try
            {
                Configuration config = new Configuration();
                config.Add("RS232Number", "COM3");
                config.Add("maxmized", true);
                // Add stores 812.5 in invariant culture, so it parses back exactly whatever the
                // current culture is.
                config.Add("windowWidth", 812.5);
                Configuration.Save(config, path);

                Configuration read = Configuration.Read(path);

                Assert.Equal("COM3", read.GetString("RS232Number"));
                Assert.True(read.GetBool("maxmized"));
                Assert.Equal(812.5, read.GetDouble("windowWidth"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Read_MissingFile_GivesNull()
        {
            Assert.Null(Configuration.Read(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".conf")));
        }

        [Fact]
        public void MissingKey_ReadsAsNullFalseAndZero()
        {
            Configuration config = new Configuration();

            Assert.Null(config.GetString("language"));
            Assert.False(config.GetBool("maxmized"));
            Assert.Equal(0, config.GetDouble("windowTop"));
        }
    }
}

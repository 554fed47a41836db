/*
 * Checks three core behaviours: how a requested culture id is mapped to a supported language, how
 * a named mutex lets only the first caller claim the single-instance slot, and whether a
 * FunctionKeyList survives a Newtonsoft.Json round trip. The round trip must keep each command's
 * type, name, path and icon. Each test builds its own input, so no test depends on another's
 * state.
 */
using System.Collections.Generic;
using System.IO;
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Models;
using Newtonsoft.Json;
using Xunit;

namespace ExpertWidget.Tests
{
    public class CoreModelTests
    {
        [Fact]
        public void LanguageItem_MapsExactIdThenSameLanguageThenEnglish()
        {
            Assert.Equal("de-DE", LanguageItem.MappingLanguage("de-DE").ID);
            // de-AT has no exact entry, so the lookup is expected to fall back to the entry that
            // shares the de language part.
            Assert.Equal("Germany / De (DE)", LanguageItem.MappingLanguage("de-AT").DisplayName);
            Assert.Equal("de-DE", LanguageItem.MappingLanguage("de-AT").ID);

            // sw-KE matches neither an id nor a language part, so it lands on the English entry.
            var fallback = LanguageItem.MappingLanguage("sw-KE");
            Assert.Equal("en", fallback.ID);
            Assert.Equal("United States / En (US)", fallback.DisplayName);
        }

        [Fact]
        public void SingleInstance_OnlyTheFirstLaunchOwnsTheAppMutex()
        {
            // A fresh Guid suffix makes the mutex name unique to this run, so a mutex left by
            // another process cannot make the first call return false.
            var name = "ExpertWidgetTest-" + System.Guid.NewGuid().ToString("N");

            Assert.True(ExpertWidget.UI.Utilities.ApplicationHelper.IsFirstTimeLaunch(name));
            // The second call in the same process must find the mutex already owned by the first.
            Assert.False(ExpertWidget.UI.Utilities.ApplicationHelper.IsFirstTimeLaunch(name));
        }

        [Fact]
        public void FunctionKeyList_GoesThroughJsonAndBack_KeepingTypeNamePathAndIcon()
        {
            var icon = new MemoryStream(new byte[] { 1, 2, 3, 4 });
            var list = new FunctionKeyList
            {
                FunctionCommands = new List<FunctionCommand>
                {
                    new FunctionCommand(SupportedDefaultFunctionCommandType.WIFIController),
                    new FunctionCommand(FunctionCommandType.App, "Calculator", "calc.png", icon),
                    new FunctionCommand(FunctionCommandType.Url, "https://example.org/", "https://example.org/"),
                }
            };

            // Serialising and deserialising the whole list checks the JSON converters and
            // FunctionCommand equality together, and the assertions that follow check the fields
            // one by one.
            var back = JsonConvert.DeserializeObject<FunctionKeyList>(JsonConvert.SerializeObject(list)).FunctionCommands;

            Assert.Equal(list.FunctionCommands, back);
            Assert.Equal(FunctionCommandType.Default, back[0].Type);
            Assert.Equal("WIFIController", back[0].Name);
            // The icon must come back as a MemoryStream holding the same four bytes, which shows
            // that the stream content itself is serialised.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, ((MemoryStream)back[1].ImageOrPath).ToArray());
            // A URL command given no icon stream is expected to carry an empty Base64 string
            // rather than null.
            Assert.Equal("", back[2].IconBase64);
        }
    }
}

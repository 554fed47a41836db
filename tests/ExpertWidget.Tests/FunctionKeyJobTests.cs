/*
 * Drives the function-key editor end to end through AppGraph, using its Agent, Parser,
 * ConfigManager, Commands, Selection and Dialogs. The tests add, pick, save, abort, delete, clear
 * and reset commands through the view-model commands. They then check three places that must
 * agree: the picks shown in Selection, the active key configs the service reports, and the
 * command-list file at PathParameter.PathFunctionList, whose signature Parser verifies. Tests in
 * the Machine collection share that service, file and database, and one test stops the service, so
 * they do not run at the same time.
 */
using System.IO;
using System.Linq;
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Kernel.Parameter;
using ExpertWidget.Models;
using Xunit;

namespace ExpertWidget.Tests
{
    [Collection("Machine")]
    public class FunctionKeyJobTests
    {
        /// <summary>
        /// Name and path are both the URL, and later assertions find the command by equality with
        /// Url.
        /// </summary>
        private static readonly FunctionCommand Url = new FunctionCommand(FunctionCommandType.Url, "https://example.org/", "https://example.org/");

        /// <summary>
        /// Only active configs count, each rendered as key symbol=command name, so the array
        /// follows the service's key order.
        /// </summary>
        private static string[] ServiceKeys(AppGraph app) =>
            app.Agent.GetFuncKeyConfigList().Where(c => c.IsKeyConfigActive)
               .Select(c => c.KeySymbol + "=" + c.SelectedFunctionCommand.Name).ToArray();

        private static string[] Picks(AppGraph app) =>
            app.Selection.CurrentFunctionKeyConfigs.Select(c => c.SelectedFunctionCommandName).ToArray();

        /// <summary>
        /// The index is set first so that SelectedFunctionKeyConfig points at that key before the
        /// command is assigned.
        /// </summary>
        private static void Pick(AppGraph app, int index, FunctionCommand command)
        {
            app.Selection.SelectedFunctionKeyConfigIndex = index;
            app.Selection.SelectedFunctionKeyConfig.SelectedFunctionCommand = command;
        }

        [Fact]
        public void CommandList_IsBuiltFromTheServiceFeaturesSignedAndWritten_AndATamperedListIsRebuilt()
        {
            var app = new AppGraph().Load();

            // With no custom commands, the list holds the six service features in this order, with
            // None last.
            Assert.Equal(new[] { "WIFIController", "BTController", "PowerScheme", "PrivacyPanel", "ConfLedService", "MobileController", "None" },
                         app.Commands.FunctionCommands.Select(c => c.Name));
            Assert.True(app.ConfigManager.IsFnKeySwitchSupported);
            Assert.True(app.Parser.IsFileVerified());

            // Renaming one entry in the file without signing it again breaks the signature.
            File.WriteAllText(PathParameter.PathFunctionList, File.ReadAllText(PathParameter.PathFunctionList).Replace("PowerScheme", "Tampered"));
            Assert.False(app.Parser.IsFileVerified());

            // Reading the list again notices the bad signature and rebuilds it, so the renamed
            // entry is gone and the file verifies again.
            var reloaded = app.ConfigManager.GetFuncCmdList();
            Assert.Contains(reloaded, c => c.Name == "PowerScheme");
            Assert.DoesNotContain(reloaded, c => c.Name == "Tampered");
            Assert.True(app.Parser.IsFileVerified());
        }

        [Fact]
        public void CustomCommand_IsSavedAndVerifiedOnTheNextLoad_AndADuplicateIsRefused()
        {
            var app = new AppGraph().Load();

            app.Commands.AddFunctionCommand.Execute(Url);
            // A second command equal to Url but built separately must be refused, leaving one copy
            // and one dialog.
            app.Commands.AddFunctionCommand.Execute(new FunctionCommand(FunctionCommandType.Url, Url.Name, Url.Path));

            Assert.Single(app.Commands.FunctionCommands, c => c.Equals(Url));
            Assert.Equal("This command already exists in the list.", app.Dialogs.Single().ContentText1);
            Assert.True(app.Parser.IsFileVerified());
            Assert.Contains(app.ConfigManager.GetFuncCmdList(), c => c.Equals(Url));
        }

        [Fact]
        public void SavingAPick_SendsTheActiveKeys_RewritesTheList_RecordsTheSetting_AndClearsTheChangedFlag()
        {
            var app = new AppGraph().Load();
            app.Commands.AddFunctionCommand.Execute(Url);

            Pick(app, 1, Url);
            // Picking only marks the edits as pending; nothing reaches the service until
            // SaveFunctionKeyConfigs runs.
            Assert.True(app.Selection.IsFunctionKeyConfigsChanged);
            app.Selection.SaveFunctionKeyConfigs.Execute(null);

            Assert.False(app.Selection.IsFunctionKeyConfigsChanged);
            // Key index 1 appears as fnF2, and all six keys stay active after the save.
            Assert.Equal("fnF2=" + Url.Name, ServiceKeys(app)[1]);
            Assert.Equal(6, ServiceKeys(app).Length);
            Assert.True(app.Parser.IsFileVerified());
            Assert.Contains(app.Parser.ReadAsync(), c => c.Equals(Url));
            // The save writes one row to FunctionSetting, and the expected pair for a URL on the
            // second key is 113 and 1.
            Assert.Equal(new[] { new long[] { 113, 1 } }, DataUploaderTests.Rows("FunctionSetting", "FnKeyId", "SettingTypeId"));
        }

        [Fact]
        public void AbortEditing_RestoresThePicks()
        {
            var app = new AppGraph().Load();
            var before = Picks(app);

            // With no custom commands the last command is None, so key 0 gets a different pick.
            Pick(app, 0, app.Commands.FunctionCommands.Last());
            Assert.NotEqual(before, Picks(app));
            app.Selection.AbortEditing.Execute(null);

            Assert.Equal(before, Picks(app));
            Assert.False(app.Selection.IsFunctionKeyConfigsChanged);
        }

        [Fact]
        public void DeletingACustomCommandThatAKeyUses_PutsThatKeyBackOnItsDefault()
        {
            var app = new AppGraph().Load();
            app.Commands.AddFunctionCommand.Execute(Url);
            Pick(app, 1, Url);
            app.Selection.SaveFunctionKeyConfigs.Execute(null);

            // DeleteCustomConfigFromViewModel runs before DeleteFunctionCommand and puts each key
            // that uses Url back on its default; here it returns true because key 1 used Url.
            Assert.True(app.Selection.DeleteCustomConfigFromViewModel(Url));
            app.Commands.DeleteFunctionCommand.Execute(Url);

            // BTController is key 1's default, and the service receives it as well.
            Assert.Equal("BTController", Picks(app)[1]);
            Assert.Equal("fnF2=BTController", ServiceKeys(app)[1]);
            Assert.DoesNotContain(app.ConfigManager.GetFuncCmdList(), c => c.Equals(Url));
        }

        [Fact]
        public void Reset_BringsTheDefaultsBack_AndClear_PutsOnlyTheCustomKeysBack()
        {
            var app = new AppGraph().Load();
            var defaults = Picks(app);
            app.Commands.AddFunctionCommand.Execute(Url);
            Pick(app, 0, app.Commands.FunctionCommands.Single(c => c.Name == "MobileController"));
            Pick(app, 2, Url);
            app.Selection.SaveFunctionKeyConfigs.Execute(null);

            // Clear removes only custom picks: key 0 keeps MobileController, a built-in command,
            // key 2 returns to PowerScheme, and no custom candidate remains.
            app.Selection.ClearCustomFunctionCommand.Execute(null);
            Assert.Equal(new[] { "MobileController", "BTController", "PowerScheme" }, Picks(app).Take(3));
            Assert.Equal("fnF3=PowerScheme", ServiceKeys(app)[2]);
            Assert.DoesNotContain(app.Selection.FunctionCommandCandidates, c => c.IsCustom);

            // Reset goes further and puts every key back on its default, MobileController
            // included.
            app.Selection.ResetFunctionCommand.Execute(null);
            Assert.Equal(defaults, Picks(app));
            Assert.Equal("fnF1=WIFIController", ServiceKeys(app)[0]);
        }

        [Fact]
        public void SavingWithTheServiceStopped_ShowsAnInternalErrorAndKeepsTheEditsPending()
        {
            var app = new AppGraph().Load();
            try
            {
                // Stopping the service makes the save fail; the finally block restarts it so later
                // tests find it running.
                DeviceService.Stop();
                Pick(app, 0, app.Commands.FunctionCommands.Last());
                app.Selection.SaveFunctionKeyConfigs.Execute(null);

                Assert.Equal("Something went wrong. Please try again.", app.Dialogs.Single().ContentText1);
                // A failed save leaves the changed flag set, so the edits can still be saved
                // later.
                Assert.True(app.Selection.IsFunctionKeyConfigsChanged);
            }
            finally
            {
                DeviceService.Start();
            }
        }
    }
}

/*
 * Checks analytics posts against a local TestServer, and checks that install settings survive a
 * save and load. xUnit builds a new instance for each test, so the constructor gives every test
 * its own server and settings folder, and Dispose removes both. ApplicationHelper and UrlHelper
 * are static, so each test overwrites their client ids, settings and event urls before sending.
 */
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The installer's analytics events and its install settings.
    /// </summary>
    public class AnalyticsTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly string _settingsFolder = TestSupport.NewFolder("AnalyticsTests");

        public AnalyticsTests()
        {
            ApplicationHelper.InstallConfig = new InstallSettings(_settingsFolder);
            // Both ids are expected in every post, under the parameter names checked below.
            ApplicationHelper.Data.ClientId = "legacy-cid";
            ApplicationHelper.Data.InstallerClientId = "installer-cid";
            UrlHelper.Urls.Analytics.InstallerEvents = _server.Url + "installer";
            UrlHelper.Urls.Analytics.StatisticsEvents = _server.Url + "statistics";
        }

        [Fact]
        public async Task EventReachesTheServerWithItsParameters()
        {
            var eventParams = new Dictionary<string, string> { { "App_Version_to_Install", "2.0.0.1" } };
            Assert.True(await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstallStarted, eventParams));

            var post = Assert.Single(_server.Posts);
            // The event goes to the InstallerEvents url, not StatisticsEvents, and its parameters
            // travel in the query.
            Assert.StartsWith("installer?", post);
            Assert.Contains("Event=InstallStarted", post);
            Assert.Contains("ClientId=legacy-cid", post);
            Assert.Contains("InstallerClientId=installer-cid", post);
            Assert.Contains("App_Version_to_Install=2.0.0.1", post);
        }

        [Fact]
        public async Task NothingButTheSwitchIsSentWhileAnalyticsIsOff()
        {
            // While analytics is off, SendEvent returns false and posts nothing. The switch-off
            // event itself is still sent, under the wire name SwitchTrackingOff.
            ApplicationHelper.InstallConfig.AnalyticsDisabled = true;
            Assert.False(await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstallStarted));
            Assert.Empty(_server.Posts);

            Assert.True(await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.AnalyticsSettingsDisabled));
            Assert.Contains("Event=SwitchTrackingOff", Assert.Single(_server.Posts));
        }

        [Fact]
        public async Task FailingServerIsNotSuccess()
        {
            // A server error counts as a failed send, not as an exception.
            _server.PostStatusCode = 500;
            Assert.False(await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.FatalError));
        }

        [Fact]
        public void SettingsAreKeptAndReadBack()
        {
            ApplicationHelper.InstallConfig.AnalyticsDisabled = true;
            ApplicationHelper.InstallConfig.ServerAnalyticsSettingsNotified = false;
            ApplicationHelper.InstallConfig.Save();

            // A fresh InstallSettings over the same folder reads back only what Save wrote.
            var loaded = new InstallSettings(_settingsFolder);
            Assert.True(loaded.Load());
            Assert.True(loaded.AnalyticsDisabled);
            Assert.False(loaded.ServerAnalyticsSettingsNotified);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_settingsFolder, true);
        }
    }
}

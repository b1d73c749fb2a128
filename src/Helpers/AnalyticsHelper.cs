/*
 * Sends the installer's analytics. SendEvent builds a form from the event name and number, the
 * client ids, the bundle and the installer version. It adds machine details for the Hardware event
 * and any extra parameters, then posts the form to the url that GetUrl picks for that event. It
 * reads ApplicationHelper.Data, ApplicationHelper.InstallConfig and UrlHelper.Urls, so
 * ApplicationHelper.InitData must have run first. Failures are logged and turned into a false
 * result, never thrown.
 */
using Installer.Enums;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading.Tasks;

namespace Installer.Helpers
{
    /// <summary>
    /// Posts the installer's events, with the client ids, to the analytics urls of UrlHelper.Urls.
    /// </summary>
    public static class AnalyticsHelper
    {
        /// <summary>
        /// Sends the event; returns true only when the server took it.
        /// Nothing is sent while analytics is disabled, except the event that reports disabling it.
        /// </summary>
        public static async Task<bool> SendEvent(AnalyticsEventsEnum analyticsEvent, Dictionary<string, string> eventParams = null)
        {
            // SwitchTrackingOff passes even while analytics is disabled, so the switch itself is
            // reported; every other event returns false without any network call.
            if (ApplicationHelper.InstallConfig.AnalyticsDisabled && analyticsEvent != AnalyticsEventsEnum.SwitchTrackingOff)
            {
                return false;
            }

            var values = new NameValueCollection
            {
                { "Event", analyticsEvent.ToString() },
                { "EventId", ((int)analyticsEvent).ToString() },
                { "ClientId", ApplicationHelper.Data.ClientId ?? string.Empty },
                { "InstallerClientId", ApplicationHelper.Data.InstallerClientId ?? string.Empty },
                { "BundleId", ((int)ApplicationHelper.Data.Custom.BundleId).ToString() },
                { "InstallerVersion", ApplicationHelper.Data.InstallerVersion?.ToString() ?? string.Empty }
            };
            // Only the Hardware event carries the machine details, and GetUrl sends it to its own
            // url.
            if (analyticsEvent == AnalyticsEventsEnum.Hardware)
            {
                values.Add("OSVersion", Environment.OSVersion.VersionString);
                values.Add("Is64BitOperatingSystem", Environment.Is64BitOperatingSystem.ToString());
                values.Add("ProcessorCount", Environment.ProcessorCount.ToString());
                values.Add("Processor", Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? string.Empty);
                values.Add("FrameworkVersion", Environment.Version.ToString());
            }
            // A null eventParams adds nothing. NameValueCollection.Add on a key already present
            // appends the value instead of replacing it, so a parameter named like a built-in
            // field is sent with both values joined.
            foreach (var eventParam in eventParams ?? new Dictionary<string, string>())
            {
                values.Add(eventParam.Key, eventParam.Value);
            }

            // A failed request, such as a refused connection or an error status, throws from
            // UploadValuesTaskAsync and ends in the catch, so true means the upload finished
            // without an exception.
            try
            {
                using (var client = new WebClient())
                {
                    await client.UploadValuesTaskAsync(GetUrl(analyticsEvent), values);
                }
                return true;
            }
            catch (Exception exception)
            {
                LogHelper.Error($"Analytics event {analyticsEvent} is not sent: {exception.Message}");
                return false;
            }
        }

        public static Task SendEmailEnteredEvent(string email)
        {
            return SendEvent(AnalyticsEventsEnum.EmailEntered, new Dictionary<string, string> { { "Email", email } });
        }

        private static string GetUrl(AnalyticsEventsEnum analyticsEvent)
        {
            switch (analyticsEvent)
            {
                // EmailEntered and Hardware have their own urls, both tracking switches share the
                // statistics url, and every other value of the enum goes to the installer events
                // url.
                case AnalyticsEventsEnum.EmailEntered:
                    return UrlHelper.Urls.Analytics.EmailEvent;
                case AnalyticsEventsEnum.Hardware:
                    return UrlHelper.Urls.Analytics.HardwareEvents;
                case AnalyticsEventsEnum.SwitchTrackingOn:
                case AnalyticsEventsEnum.SwitchTrackingOff:
                    return UrlHelper.Urls.Analytics.StatisticsEvents;
                default:
                    return UrlHelper.Urls.Analytics.InstallerEvents;
            }
        }
    }
}

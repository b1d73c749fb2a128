namespace Installer.Enums
{
    /// <summary>
    /// Each event keeps a fixed number, so existing values must not be renumbered, and 21 is the
    /// next free one. AnalyticsSettingsEnabled and AnalyticsSettingsDisabled share 15 and 16 with
    /// SwitchTrackingOn and SwitchTrackingOff. Because of that, ToString on those values may return
    /// either name, and one switch cannot list both names as separate cases.
    /// </summary>
    public enum AnalyticsEventsEnum
    {
        /// <summary>
        /// None should never be set by AnalyticsSender. 
        /// </summary>
        None = 0,

        /// <summary>
        /// The event should be sent when installer (UI) is launched.
        /// </summary>
        InstallerStarted = 1,

        /// <summary>
        /// The event should be sent when install is started.
        /// </summary>
        InstallStarted = 2,

        /// <summary>
        /// The event should be sent when update is started.
        /// </summary>
        UpdateStarted = 3,

        /// <summary>
        /// The event should be sent when repair is started.
        /// </summary>
        RepairStarted = 4,

        /// <summary>
        /// The event should be sent when uninstall is started.
        /// </summary>
        UninstallStarted = 5,

        /// <summary>
        /// The event should be sent when install completed succesfully.
        /// </summary>
        InstalSuccess = 6,

        /// <summary>
        /// The event should be sent when update completed succesfully.
        /// </summary>
        UpdateSuccess = 7,

        /// <summary>
        /// The event should be sent when repair completed succesfully.
        /// </summary>
        RepairSuccess = 8,

        /// <summary>
        /// The event should be sent when uninstall completed succesfully.
        /// </summary>
        UninstallSuccess = 9,

        /// <summary>
        /// The event should be sent when app is launched.
        /// </summary>
        InstalledAppLaunched = 10,

        /// <summary>
        /// The event should be sent when installation is canceled.
        /// </summary>
        InstallationCanceled = 11,

        /// <summary>
        /// The event should be sent when user accepted the agreement and entered an email.
        /// It is not impossible to enter an email in the UI.
        /// </summary>
        EmailEntered = 12,

        /// <summary>
        /// The event should be sent when a stored Client ID has been changed at an installation. 
        /// </summary>
        CidUpdate = 13,

        /// <summary>
        /// The event should be sent after installation has completed.
        /// It contains hardware specifications of the PC.
        /// </summary>
        Hardware = 14,

        /// <summary>
        /// Desktop
        /// </summary>
        SwitchTrackingOn = 15,

        /// <summary>
        /// Desktop
        /// </summary>
        SwitchTrackingOff = 16,

        /// <summary>
        /// The user allowed analytics: the same event as SwitchTrackingOn.
        /// </summary>
        AnalyticsSettingsEnabled = SwitchTrackingOn,

        /// <summary>
        /// The user disabled analytics: the same event as SwitchTrackingOff.
        /// </summary>
        AnalyticsSettingsDisabled = SwitchTrackingOff,

        /// <summary>
        /// The aliases above take no number of their own, so numbering carries on from 16.
        /// </summary>
        FatalError = 17,

        LicenseAccepted = 18,

        /// <summary>
        /// ST-1600
        /// User is subscribed to receive emails with license information
        /// </summary>
        EmailSubscriptionChecked = 19,

        /// <summary>
        /// ST-1600
        /// User opted out for receiving emails with license information
        /// </summary>
        EmailSubscriptionUnChecked = 20
    }
}

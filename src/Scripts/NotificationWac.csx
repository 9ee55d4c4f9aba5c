// In-built notifications: for each in-built name the plug-in pushes, the behaviour of its toast, card and takeover; null for any other name.
// Run by DynamicCodeExecutor.ExecuteNotificationScriptAsync as Invoke(globals, notification name, additional id).

NotificationBehavior Toast(string name, string additionalId, string title, string description, NotificationGroup group = NotificationGroup.Login)
{
    return new NotificationBehavior
    {
        Name = name,
        NotificationTypeId = name,
        AdditionalId = additionalId,
        NotificationType = NotificationType.InBuilt,
        GroupName = group,
        Title = title,
        Description = description,
        SubTextId = string.Empty,
        ButtonId = "Open",
        ReminderButtonId = "Later",
        HeroicImageFileName = string.Empty,
        ToastDuration = "long",
        ShowUI = true,
        PersistentDuration = 1,
        SnoozingDuration = 24,
        Priority = 1,
        IsWac = true,
        WacPushConditionMatched = true,
        CreatedTime = DateTime.Now,
        ModifiedDate = DateTime.Now
    };
}

NotificationBehavior TakeOver(NotificationBehavior behavior, ETakeOverNotification category, int priority)
{
    behavior.Priority = priority;
    behavior.IsCard = true;
    behavior.IsTakeOver = true;
    behavior.TakeoverRequiredOnWacClick = true;
    behavior.Category = category;
    return behavior;
}

Func<Globals, string, string, NotificationBehavior> Invoke = (globals, notificationName, additionalId) =>
{
    switch (notificationName)
    {
        case "SetupMyPC":
            return Toast(notificationName, additionalId, "Set up your PC", "Finish setting up your PC to get the most out of it.");
        case "OptimizeSystem":
            return TakeOver(Toast(notificationName, additionalId, "Optimize your system", "Run a scan to tune up your PC.", NotificationGroup.SASuggestions), ETakeOverNotification.DordeTorScan, 3);
        case "PCSettingUpPartnerApproval":
            return TakeOver(Toast(notificationName, additionalId, "Register your PC", "Register your PC to get support faster."), ETakeOverNotification.Registration, 1);
        case "SupportCaseUpdate":
            return TakeOver(Toast(notificationName, additionalId, "Your support case was updated", "See the latest status of your support case.", NotificationGroup.Escalation), ETakeOverNotification.ExistingUser, 2);
        case "ScheduleScanFreshInstallNotification":
        case "ScheduleScanOneDaySnoozeNotification":
        case "ScheduleScanTwoDaySnoozeNotification":
            return Toast(notificationName, additionalId, "Scheduled scan", "A scan of your PC is scheduled.", NotificationGroup.Software);
        case "RunPassiveScanLaterFreshInstallNotification":
        case "RunPassiveScanLaterOneDaySnoozeNotification":
        case "RunPassiveScanLaterTwoDaySnoozeNotification":
        case "SacbDtcNotBasedOnPassiveScan":
            return Toast(notificationName, additionalId, "Check your PC", "A quick check of your PC will run soon.", NotificationGroup.Software);
        case "RestoreMyPCTransitionMessage":
        case "RestoreMyPCUserTerminated":
            return Toast(notificationName, additionalId, "Restore your PC", "Your PC can be restored to an earlier state.");
        default:
            return null;
    }
};

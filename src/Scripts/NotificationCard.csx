// In-built cards: the card of each in-built notification that has one; null for any other name.
// Run by DynamicCodeExecutor.CardDetailsScriptAsync as Invoke(globals, notification name, additional id).
using CardDetails = Torritix.DordeTor.Client.DomainModel.CardDetails;

Func<Globals, string, string, CardDetails> Invoke = (globals, notificationName, additionalId) =>
{
    int priority;
    switch (notificationName)
    {
        case "PCSettingUpPartnerApproval":
            priority = 1;
            break;
        case "SupportCaseUpdate":
            priority = 2;
            break;
        case "OptimizeSystem":
            priority = 3;
            break;
        default:
            return null;
    }
    return new CardDetails
    {
        Name = notificationName,
        NotificationTypeId = notificationName,
        NotificationType = NotificationType.InBuilt,
        Priority = priority,
        Action = EActionTaken.None,
        AdditionalData = new Dictionary<string, string> { { "AdditionalId", additionalId ?? string.Empty } }
    };
};

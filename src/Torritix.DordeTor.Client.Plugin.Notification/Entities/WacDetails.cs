using System;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// State of one wac notification, tied to its notification only by the QueueId number.
    /// SnoozingDuration is a count of days held in an int, not a TimeSpan. ToastDuration is stored
    /// as text rather than as a number.
    /// </summary>
    [Serializable]
    public class WacDetails
    {
        /// <summary>
        /// Used as a key.
        /// </summary>
        public virtual long Id { get; protected set; }

        /// <summary>
        /// Starts false and is stored in its own column by WacDetailsMap.
        /// </summary>
        public virtual bool IsClicked { get; set; }

        public virtual bool IsShownToUser { get; set; }

        /// <summary>
        /// Time of notification.
        /// </summary>
        public virtual long ModifiedTime { get; set; }

        /// <summary>
        /// Number of days to wait before showing notification once more.
        /// </summary>
        public virtual int SnoozingDuration { get; set; }

        /// <summary>
        /// Scanning, Scanned
        /// </summary>
        public virtual string Status { get; set; }

        /// <summary>
        /// The notification ID corresponding to this session.
        /// </summary>
        public virtual string SessionId { get; set; }

        /// <summary>
        /// The notification duration, which specifies how long the notification will be displayed.
        /// </summary>
        public virtual string ToastDuration { get; set; }

        /// <summary>
        /// The unique name of the button control.
        /// </summary>
        public virtual string ButtonId { get; set; }

        /// <summary>
        /// The unique name of the heroic image control.
        /// </summary>
        public virtual string HeroicImageFileName { get; set; }

        /// <summary>
        /// Specifies whether to delete the notification.
        /// </summary>
        public virtual bool ShowUI { get; set; }

        /// <summary>
        /// The unique name of the reminder button control.
        /// </summary>
        public virtual string ReminderButtonId { get; set; }

        /// <summary>
        /// Id which can be used to define mutually exclusive Notification of same type for e.g. notification for machine A (serviceTag)
        /// </summary>
        public virtual string AdditionalId { get; set; }

        /// <summary>
        /// Plain long rather than a mapped relation; 0 until set.
        /// </summary>
        public virtual long QueueId { get; set; }

        public virtual bool IsRemBtnActionReqForAddon { get; set; }

        /// <summary>
        /// Starts false and is mapped by WacDetailsMap like the other flags.
        /// </summary>
        public virtual bool IsDeferRetry { get; set; }
    }
}

using System;

namespace Torritix.DordeTor.Client.Plugin.Notification.Entities
{
    /// <summary>
    /// Persisted state of one add-on, mapped by AddOnNotificationMap with a database-assigned Id.
    /// Properties are virtual so NHibernate can proxy the entity; keep new ones virtual and give
    /// each a matching Map call, or it is not stored. The success and failure counters are plain
    /// ints starting at 0. AddOnStatusCode is nullable, so a row can carry no code.
    /// NextTriggerPointInHours is a double, so fractional hours are kept.
    /// </summary>
    [Serializable]
    public class AddOnNotification
    {
        /// <summary>
        /// Used as a key.
        /// </summary>
        public virtual long Id { get; set; }

        /// <summary>
        /// ID of the notification.
        /// </summary>
        public virtual string NotificationId { get; set; }
        
        /// <summary>
        /// Name of the add on.
        /// </summary>
        public virtual string AddOnName { get; set; }

        /// <summary>
        /// The campaign type is below which pulled from AppSettings Table.
        /// </summary>
        public virtual string CampaignType { get; set; }

        /// <summary>
        /// The time which must be used for the next trigger.
        /// </summary>
        public virtual double NextTriggerPointInHours { get; set; }

        /// <summary>
        /// Last modified or created time from SED file.
        /// </summary>
        public virtual long ModifiedTime { get; set; }

        /// <summary>
        /// Maximum number of success that is allowed.
        /// </summary>
        public virtual int MaxNumberOfSuccess { get; set; }

        /// <summary>
        /// Maximum number of failures that an add on can have.
        /// </summary>
        public virtual int MaxNumberOfFailure { get; set; }

        /// <summary>
        /// True indicates success. false indicates failure.
        /// </summary>
        public virtual bool LastMethodExecutedStatus { get; set; }

        /// <summary>
        /// True indicates on success on trigger and execute.
        /// False indicates the add on will execute on failure.
        /// </summary>
        public virtual bool ExecuteOnSuccess { get; set; }

        /// <summary>
        /// The expiry date of the add on.
        /// </summary>
        public virtual long ExpiryDate { get; set; }

        /// <summary>
        /// Gets and sets the error message of the addon while executing.
        /// </summary>
        public virtual string ErrorMessage { get; set; }

        /// <summary>
        /// Will have all the method which needs to be triggered.
        /// </summary>
        public virtual string NextMethodToExecute { get; set; }
        
        /// <summary>
        /// Gives the status of the method which we have executed last.
        /// </summary>
        public virtual string LastMethodExecuted { get; set; }

        /// <summary>
        /// Has the value for the next trigger to happen.
        /// </summary>
        public virtual string NextActionPeriod { get; set; }

        /// <summary>
        /// Contains the current status of the add on.
        /// </summary>
        public virtual string AddOnStatus { get; set; }

        /// <summary>
        /// Stores the current number of success for the add on.
        /// </summary>
        public virtual int CurrentNumberOfSuccess { get; set; }

        /// <summary>
        /// Stores the count of the overall failure for an addon.
        /// </summary>
        public virtual int CurrentNumberOfFailure { get; set; }

        /// <summary>
        /// Stores the numeric status code
        /// </summary>
        public virtual int? AddOnStatusCode { get; set; }

        /// <summary>
        /// Mapped like the other counters and starts at 0 for a new instance; as a plain int it
        /// cannot tell "never counted" apart from zero.
        /// </summary>
        public virtual int NoOfClicks { get; set; }
        /// <summary>
        /// Gets and sets additional data specific to addon
        /// </summary>
        public virtual string AddOnData { get; set; }

        /// <summary>
        /// Gets and sets number of times retried upload to Torritix data availability recipe
        /// </summary>
        public virtual int TorritixBackendUploadRetryCount { get; set; }
    }
}

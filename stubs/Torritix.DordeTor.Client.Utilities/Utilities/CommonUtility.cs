// Stand-in for the absent product library Torritix.DordeTor.Client.Utilities: end-of-life days and ALTER TABLE statements.
using Torritix.DordeTor.Client.DomainModel;

namespace Torritix.DordeTor.Client.Utilities
{
    public enum AlterSqlCommandType
    {
        ADD
    }

    public enum AlterSqlDataType
    {
        INT
    }

    public static class CommonUtility
    {
        // A device's support life, counted from its first boot (OOBE).
        private const int SupportLifeYears = 5;

        // Days left until OOBE date + SupportLifeYears, never below 0; without an OOBE date the device's own value stands.
        public static int EndOfLifeRemainingDays(DeviceDetails deviceDetails)
        {
            if (deviceDetails == null)
            {
                return 0;
            }
            if (deviceDetails.OOBEDate == default)
            {
                return deviceDetails.SystemEndOfLife;
            }
            return Math.Max(0, (int)(deviceDetails.OOBEDate.AddYears(SupportLifeYears).Date - DateTime.Now.Date).TotalDays);
        }

        // e.g. "ALTER TABLE WacDetails ADD IsDeferRetry INT DEFAULT 0": existing rows get 0, not NULL, for the entities' bool columns.
        public static string GenerateAlterSqlQuery(string tableName, string columnName, AlterSqlCommandType commandType, AlterSqlDataType dataType) =>
            $"ALTER TABLE {tableName} {commandType} {columnName} {dataType}" + (dataType == AlterSqlDataType.INT ? " DEFAULT 0" : string.Empty);
    }
}

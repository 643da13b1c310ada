using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.Services
{
    /// <summary>
    /// Central helper for inserting rows into the Notifications table, either for
    /// a single student or for every student in one or more classes.
    /// </summary>
    public class NotificationDispatcher
    {
        private readonly DatabaseService _db;
        public NotificationDispatcher(DatabaseService db) { _db = db; }

        /// <summary>
        /// Fan-out: every student in any of the given (class, section?) groups
        /// gets one notification row. Discontinued students are skipped at the
        /// SQL level. sectionId can be null to mean "any section".
        /// </summary>
        public async Task DispatchToClassesAsync(
            IEnumerable<(long classId, long? sectionId)> targets,
            string notifyType, string title, string body, long? refId, string createdBy)
        {
            if (targets == null) return;
            foreach (var t in targets)
            {
                // The try sits inside the loop, so a failing group is skipped and the remaining
                // groups are still processed.
                try
                {
                    // A zero or negative section id becomes null, so the filter matches every
                    // section of the class and the rows store a null SectionID. The same value is
                    // bound to three separate names.
                    long? sec = t.sectionId.HasValue && t.sectionId.Value > 0 ? t.sectionId : (long?)null;
                    // Accounts whose OT1 is null count as active. The group name matches both
                    // 'Student' and 'Students'. Each row starts undelivered and takes the database
                    // server's clock.
                    await _db.ExecuteAsync(@"
            INSERT INTO Notifications
                  (AccountID, NotifyType, Title, Body, RefID, ClassID, SectionID, CreatedOn, CreatedBy, IsDelivered)
            SELECT a.AccountID, @type, @title, @body, @refId, @cidVal, @sid, GETDATE(), @createdBy, 0
            FROM   Account a
            WHERE  a.AccountsGroupName IN ('Student','Students')
              AND  (a.OT1 IS NULL OR a.OT1 <> 'Discontinued')
              AND  a.ClassID = @cidWhere
              AND  (@sidNull IS NULL OR a.SectionID = @sidVal)",
                        new Dictionary<string, object>
                        {
                            ["type"] = TrimToMax(notifyType, 40),
                            ["title"] = TrimToMax(title, 200),
                            ["body"] = TrimToMax(body, 1000),
                            ["refId"] = refId,
                            ["cidVal"] = t.classId,
                            ["cidWhere"] = t.classId,
                            ["sid"] = sec,
                            ["sidNull"] = sec,
                            ["sidVal"] = sec,
                            ["createdBy"] = TrimToMax(createdBy, 50)
                        });
                }
                catch (Exception) { /* never fail the calling workflow because of a notification glitch */ }
            }
        }

        /// <summary>Insert a single notification row for one student account.</summary>
        public async Task DispatchToStudentAsync(
            long accountId, string notifyType, string title, string body,
            long? refId, string createdBy, long? classId, long? sectionId)
        {
            // An account id of zero or less inserts nothing.
            if (accountId <= 0) return;
            try
            {
                // A class or section id of zero or less is stored as null.
                await _db.ExecuteAsync(@"
            INSERT INTO Notifications
                  (AccountID, NotifyType, Title, Body, RefID, ClassID, SectionID, CreatedOn, CreatedBy, IsDelivered)
            VALUES (@accountId, @type, @title, @body, @refId, @cid, @sid, GETDATE(), @createdBy, 0)",
                    new Dictionary<string, object>
                    {
                        ["accountId"] = accountId,
                        ["type"] = TrimToMax(notifyType, 40),
                        ["title"] = TrimToMax(title, 200),
                        ["body"] = TrimToMax(body, 1000),
                        ["refId"] = refId,
                        ["cid"] = classId.HasValue && classId.Value > 0 ? classId : (long?)null,
                        ["sid"] = sectionId.HasValue && sectionId.Value > 0 ? sectionId : (long?)null,
                        ["createdBy"] = TrimToMax(createdBy, 50)
                    });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Null or empty input becomes an empty string, never null. Longer text is cut, so a
        /// 1050-character body keeps its first 1000 characters.
        /// </summary>
        private static string TrimToMax(string value, int max)
            => string.IsNullOrEmpty(value) ? string.Empty : (value.Length <= max ? value : value.Substring(0, max));
    }
}

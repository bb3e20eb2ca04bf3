using System;

namespace Talrenia.Common.Models
{
    /// <summary>
    /// Who added and last changed a record, and when.
    /// </summary>
    public interface IAudit
    {
        #region Columns
        string AddUser { get; set; }
        DateTime? AddDate { get; set; }
        string ChangeUser { get; set; }
        DateTime? ChangeDate { get; set; }
        #endregion
    }
}

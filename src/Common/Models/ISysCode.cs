namespace Talrenia.Common.Models
{
    /// <summary>
    /// Row of a system code table, such as the credit statuses a company can hold.
    /// </summary>
    public interface ISysCode
    {
        #region Columns
        string Code { get; set; }
        string Description { get; set; }
        #endregion
    }
}

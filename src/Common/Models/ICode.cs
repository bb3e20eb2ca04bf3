namespace Talrenia.Common.Models
{
    /// <summary>
    /// Row of a code table: a lookup value keyed by Code, listed in Sequence order.
    /// </summary>
    public interface ICode
    {
        #region Columns
        string Code { get; set; }
        string Description { get; set; }
        bool Active { get; set; }
        int Sequence { get; set; }
        #endregion
    }
}

/*
 * Declares the data context the contact import works through: typed sets for companies and
 * contacts plus code lookup sets, all generic over a struct key type that supports equality
 * checks.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Talrenia.Common.EFCore;
using Talrenia.Contact.Models;
using Talrenia.Common.Models;

namespace Talrenia.Contact.Data
{
    public interface IContactDbContext<TKey> : IDbContext where TKey : struct, System.IEquatable<TKey>
    {
        #region Tables
        GenericDbSet<ICompany<TKey>> Company { get; }
        GenericDbSet<IContact<TKey>> Contact { get; }
        #endregion

        #region CodeTables
        GenericDbSet<ICode> CodeIndustry { get; }
        GenericDbSet<ICode> CodeFOB { get; }
        GenericDbSet<ICode> CodeBuyer { get; }
        GenericDbSet<ICode> CodeShippingMethod { get; }
        GenericDbSet<ICode> CodeCustomerGroup { get; }
        /// <summary>
        /// The import reads this set and appends any missing titles to it before it inserts
        /// contacts.
        /// </summary>
        GenericDbSet<ICode> CodeTitle { get; }
        GenericDbSet<ISysCode> SysCreditStatus { get; }
        #endregion


    }
}

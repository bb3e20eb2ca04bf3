/*
 * Declares the columns of a contact record, generic over a struct key type and extending IAudit.
 */
using Talrenia.Common.Models;
using System;

namespace Talrenia.Contact.Models
{
    public interface IContact<TKey> : IAudit where TKey : struct, System.IEquatable<TKey>
    {
        #region Columns
        bool Active { get; set; }
        /// <summary>
        /// Not nullable; the import rejects rows whose value is not an existing company id.
        /// </summary>
        TKey CompanyID { get; set; }
        string EmailAddress { get; set; }
        string EmergencyContactName { get; set; }
        string EmergencyContactPhone { get; set; }
        string EmergencyContactRelation { get; set; }
        string FirstName { get; set; }
        TKey IDContact { get; set; }
        string LastName { get; set; }
        string MobilePhone { get; set; }
        string OfficePhone { get; set; }
        bool Primary { get; set; }
        /// <summary>
        /// The import stores the matched title's Code here, even when the sheet gave the title's
        /// description.
        /// </summary>
        string TitleCode { get; set; }
        string UserID { get; set; }
        #endregion

        #region Joined Columns
        #endregion
    }
}

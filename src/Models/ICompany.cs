/*
 * Declares the columns of a company record, generic over a struct key type. The contact import
 * uses only IDCompany, loading all company ids to decide whether a row's company exists.
 */
using System;

namespace Talrenia.Contact.Models
{
    public interface ICompany<TKey> where TKey : struct, System.IEquatable<TKey>
    {
        #region Columns
        string AccountNumber { get; set; }
        bool Active { get; set; }
        DateTime? AddDate { get; set; }
        string Address1 { get; set; }
        string Address2 { get; set; }
        string AddUser { get; set; }
        string BuyerCode { get; set; }
        DateTime? ChangeDate { get; set; }
        string ChangeUser { get; set; }
        string City { get; set; }
        string CompanyName { get; set; }
        string CompanyNumber { get; set; }
        string Country { get; set; }
        decimal? CreditLimit { get; set; }
        string CreditStatusSys { get; set; }
        string CustomerGroupCode { get; set; }
        string FOBCode { get; set; }
        /// <summary>
        /// The TKey? columns may be empty, while IDCompany always holds a TKey value.
        /// </summary>
        TKey? GLDistributionHeaderID { get; set; }
        /// <summary>
        /// A contact row is accepted only if its CompanyID equals one of these values.
        /// </summary>
        TKey IDCompany { get; set; }
        string IndustryCode { get; set; }
        bool IsCustomer { get; set; }
        bool IsOther { get; set; }
        bool IsSupplier { get; set; }
        TKey? PaymentTermID { get; set; }
        string Phone { get; set; }
        TKey? SalesRepID { get; set; }
        string ShippingMethodCode { get; set; }
        string State { get; set; }
        bool TaxExempt { get; set; }
        string TaxID { get; set; }
        decimal TaxRate { get; set; }
        string Website { get; set; }
        string ZipCode { get; set; }
        #endregion

        #region Joined Columns
        #endregion
    }
}

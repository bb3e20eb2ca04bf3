/*
 * Maps the example's companies, contacts, six code tables and a credit-status system table onto a
 * SQLite database whose connection string is given at construction. The contact module reaches the
 * tables only through the explicit IContactDbContext<int> members. Each of these wraps a DbSet in
 * a GenericDbSet typed by interface, so the module's queries, New, Add and Remove still act on
 * this context and its change tracker. OnModelCreating makes contact email required and seeds
 * companies 1 and 2 and the title MGR. EnsureCreated writes those seed rows when it creates the
 * database.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using Talrenia.Common.EFCore;
using Talrenia.Common.Models;
using Talrenia.Contact.Data;
using Talrenia.Contact.Models;

namespace ContactImport
{
    /// <summary>
    /// The example host's EF Core context over SQLite, handed to the contact module as its
    /// IContactDbContext.
    /// </summary>
    public class ContactDbContext : DbContext, IContactDbContext<int>
    {
        /// <summary>
        /// Read only in OnConfiguring, because this context is built without DbContextOptions and
        /// sets up its provider itself.
        /// </summary>
        private readonly string connectionString;

        public ContactDbContext(string connectionString)
        {
            this.connectionString = connectionString;
        }

        #region Tables
        /// <summary>
        /// EF Core fills these DbSet properties when the context is constructed, and by convention
        /// names each table after its property.
        /// </summary>
        public DbSet<Company> Company { get; set; }
        public DbSet<Contact> Contact { get; set; }
        public DbSet<CodeIndustry> CodeIndustry { get; set; }
        public DbSet<CodeFOB> CodeFOB { get; set; }
        public DbSet<CodeBuyer> CodeBuyer { get; set; }
        public DbSet<CodeShippingMethod> CodeShippingMethod { get; set; }
        public DbSet<CodeCustomerGroup> CodeCustomerGroup { get; set; }
        public DbSet<CodeTitle> CodeTitle { get; set; }
        public DbSet<SysCode> SysCreditStatus { get; set; }
        #endregion

        #region IContactDbContext
        /// <summary>
        /// Each read builds a fresh wrapper over the same DbSet, so the wrapper holds no state of
        /// its own; entities added through it are saved only by this context's SaveChanges.
        /// </summary>
        GenericDbSet<ICompany<int>> IContactDbContext<int>.Company => new(this, Company);
        GenericDbSet<IContact<int>> IContactDbContext<int>.Contact => new(this, Contact);
        /// <summary>
        /// All code tables share the ICode type here. The wrapped DbSet's element type decides
        /// which table a query reads and which class New creates, e.g. CodeTitle for the CodeTitle
        /// member.
        /// </summary>
        GenericDbSet<ICode> IContactDbContext<int>.CodeIndustry => new(this, CodeIndustry);
        GenericDbSet<ICode> IContactDbContext<int>.CodeFOB => new(this, CodeFOB);
        GenericDbSet<ICode> IContactDbContext<int>.CodeBuyer => new(this, CodeBuyer);
        GenericDbSet<ICode> IContactDbContext<int>.CodeShippingMethod => new(this, CodeShippingMethod);
        GenericDbSet<ICode> IContactDbContext<int>.CodeCustomerGroup => new(this, CodeCustomerGroup);
        GenericDbSet<ICode> IContactDbContext<int>.CodeTitle => new(this, CodeTitle);
        GenericDbSet<ISysCode> IContactDbContext<int>.SysCreditStatus => new(this, SysCreditStatus);
        #endregion

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            options.UseSqlite(connectionString);
        }

        /// <summary>
        /// A contact needs an email; a new database starts with companies 1 and 2 and the title MGR.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // IsRequired makes the column NOT NULL, so SQLite refuses a contact without an email
            // at SaveChanges rather than on assignment.
            modelBuilder.Entity<Contact>().Property(c => c.EmailAddress).IsRequired();
            // HasData rows need explicit key values; EnsureCreated inserts them only when it
            // creates the database.
            modelBuilder.Entity<Company>().HasData(
                new Company { IDCompany = 1, CompanyName = "Company 1", Active = true },
                new Company { IDCompany = 2, CompanyName = "Company 2", Active = true });
            // The seeded title has Sequence 1, so the tests expect the first title added after it
            // to take 2.
            modelBuilder.Entity<CodeTitle>().HasData(
                new CodeTitle { Code = "MGR", Description = "Manager", Active = true, Sequence = 1 });
        }
    }

    #region Entities
    /// <summary>
    /// IDCompany fits neither the Id nor the CompanyId key convention, so the [Key] below is what
    /// makes it the primary key; as an int key its value is generated on insert.
    /// </summary>
    public class Company : ICompany<int>
    {
        public string AccountNumber { get; set; }
        public bool Active { get; set; }
        public DateTime? AddDate { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string AddUser { get; set; }
        public string BuyerCode { get; set; }
        public DateTime? ChangeDate { get; set; }
        public string ChangeUser { get; set; }
        public string City { get; set; }
        public string CompanyName { get; set; }
        public string CompanyNumber { get; set; }
        public string Country { get; set; }
        public decimal? CreditLimit { get; set; }
        public string CreditStatusSys { get; set; }
        public string CustomerGroupCode { get; set; }
        public string FOBCode { get; set; }
        public int? GLDistributionHeaderID { get; set; }
        [Key]
        public int IDCompany { get; set; }
        public string IndustryCode { get; set; }
        public bool IsCustomer { get; set; }
        public bool IsOther { get; set; }
        public bool IsSupplier { get; set; }
        public int? PaymentTermID { get; set; }
        public string Phone { get; set; }
        public int? SalesRepID { get; set; }
        public string ShippingMethodCode { get; set; }
        public string State { get; set; }
        public bool TaxExempt { get; set; }
        public string TaxID { get; set; }
        public decimal TaxRate { get; set; }
        public string Website { get; set; }
        public string ZipCode { get; set; }
    }

    /// <summary>
    /// No navigation property links CompanyID to Company, so the schema does not check that the
    /// company exists. IDContact needs [Key] for the same naming reason as on Company.
    /// </summary>
    public class Contact : IContact<int>
    {
        public bool Active { get; set; }
        public int CompanyID { get; set; }
        public string EmailAddress { get; set; }
        public string EmergencyContactName { get; set; }
        public string EmergencyContactPhone { get; set; }
        public string EmergencyContactRelation { get; set; }
        public string FirstName { get; set; }
        [Key]
        public int IDContact { get; set; }
        public string LastName { get; set; }
        public string MobilePhone { get; set; }
        public string OfficePhone { get; set; }
        public bool Primary { get; set; }
        public string TitleCode { get; set; }
        public string UserID { get; set; }
        public string AddUser { get; set; }
        public DateTime? AddDate { get; set; }
        public string ChangeUser { get; set; }
        public DateTime? ChangeDate { get; set; }
    }

    /// <summary>
    /// Columns of every code table; each table has its own class below.
    /// </summary>
    public abstract class CodeRow : ICode
    {
        /// <summary>
        /// Code is the string primary key of each code table, so it must be set before a row is
        /// added, and repeating one within a table fails on save.
        /// </summary>
        [Key]
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public int Sequence { get; set; }
    }

    public class CodeIndustry : CodeRow { }
    public class CodeFOB : CodeRow { }
    public class CodeBuyer : CodeRow { }
    public class CodeShippingMethod : CodeRow { }
    public class CodeCustomerGroup : CodeRow { }
    public class CodeTitle : CodeRow { }

    /// <summary>
    /// Credit statuses carry only a code and a description, with no Active flag or Sequence.
    /// </summary>
    public class SysCode : ISysCode
    {
        [Key]
        public string Code { get; set; }
        public string Description { get; set; }
    }
    #endregion
}

/*
 * Imports contacts from the first sheet of an .xlsx workbook and returns a report keyed by message
 * type. Run first checks the header row, then parses each data row into a ContactRow and rejects
 * rows without both names. Next it adds to the title code table any titles it has not seen, and
 * then inserts the remaining rows one at a time. A row is inserted only if its company exists and
 * no contact already has that last name, first name and company. The context is saved after the
 * titles step and again after each contact, so the title lookup sees the new titles.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using NPOI.SS.Formula.Functions;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Talrenia.Common.Models;
using Talrenia.Contact;
using Talrenia.Contact.Data;
using Talrenia.Contact.Models;
using Talrenia.Common;
using Talrenia.Common.EFCore;
using Talrenia.Common.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace Talrenia.Contact.Imports
{
    /// <summary>
    /// Generic over the key type so it can work with any IContactDbContext whose ids are structs.
    /// </summary>
    public class BaseContactImportLogic<TKey> : ImportBase where TKey : struct, System.IEquatable<TKey>
    {
        /// <summary>
        /// Used to read existing titles, contacts and companies and to insert new ones.
        /// </summary>
        private readonly IContactDbContext<TKey> db;
        /// <summary>
        /// Fallback company for rows whose first cell gives no key; a null constructor argument
        /// becomes default(TKey), for example 0 when TKey is int.
        /// </summary>
        private TKey CompanyID { get; set; }

        /// <summary>
        /// Hands ImportBase a template that holds the expected column captions and the default
        /// company.
        /// </summary>
        public BaseContactImportLogic(TKey? CompanyID, IContactDbContext<TKey> db) : base(new ContactColumnFormat()
        {
            CompanyID = CompanyID,
            FirstName = "First Name", 
            LastName = "Last Name", 
            Active = true, 
            EmailAddress = "Email", 
            MobilePhone = "Mobile Phone #", 
            OfficePhone = "Office Phone #",
            TitleCode = "Title"
        })
        {
            this.CompanyID = CompanyID.GetValueOrDefault();
            this.db = db;
        }

        /// <summary>
        /// Holds one parsed row; RowNumber is the zero-based sheet index, so errors found later
        /// report the sheet line as RowNumber + 1.
        /// </summary>
        [NotMapped]
        private class ContactRow : IContact<TKey>
        {
            public int RowNumber { get; set; }
            public bool Active { get; set; }
            public TKey CompanyID { get; set; }
            public string EmailAddress { get; set; }
            public string EmergencyContactName { get; set; }
            public string EmergencyContactPhone { get; set; }
            public string EmergencyContactRelation { get; set; }
            public string FirstName { get; set; }
            public TKey IDContact { get; set; }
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
        /// Carries the caption of each import column, plus the default company and active flag, to
        /// ImportBase.
        /// </summary>
        [NotMapped]
        public class ContactColumnFormat : ImportBase.IColumnFormatTemplate
        {
            public TKey? CompanyID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public bool Active { get; set; }
            public string EmailAddress { get; set; }
            public string MobilePhone { get; set; }
            public string OfficePhone { get; set; }
            public string TitleCode { get; set; }
        }


        /// <summary>
        /// Returns "Format" alone when the header check fails, "ERROR" after an unexpected
        /// exception, and otherwise one "Error-LineN" entry per rejected row plus a "Success"
        /// summary.
        /// </summary>
        public override Dictionary<string, string> Run(Stream file)
        {
            Dictionary<string, string> report = new Dictionary<string, string>();
            try
            {
                // Disposing the reader also disposes the caller's stream, so the stream cannot be
                // reused after Run.
                using (StreamReader sr = new StreamReader(file))
                {
                    //	Open the file and go to the correct sheet
                    XSSFWorkbook wb = new XSSFWorkbook(sr.BaseStream);
                    ISheet sheet = wb.GetSheetAt(0);

                    // LastRowNum is the zero-based index of the last row; row 0 is the header, so
                    // the loop runs over indexes 1 to rows inclusive.
                    int rows = sheet.LastRowNum;

                    int currentRow = 1;
                    int successCount = 0;
                    int failureCount = 0;
                    IRow headerRow = sheet.GetRow(0);

                    // The header is checked before any row is parsed, so a layout mismatch returns
                    // without touching the database.
                    if (!CheckFormat(headerRow))
                    {
                        report.Add("Format"
                            , "The uploaded file does not match the required format, download the example format above");
                        return report;
                    }

                    List<ContactRow> rowsOut = new List<ContactRow>();
                    while (currentRow <= rows)
                    {
                        try
                        {
                            IRow row = sheet.GetRow(currentRow);
                            // GetRow returns null for rows never written; those are skipped
                            // without counting as success or failure.
                            if (row != null)
                            {
                                ContactRow data = new ContactRow
                                {
                                    CompanyID = ParseKey<TKey>(row, 0) ?? CompanyID,
                                    FirstName = ParseString(row, 1),
                                    LastName = ParseString(row, 2),
                                    Active = ParseBool(row, 3),
                                    EmailAddress = ParseString(row, 4),
                                    MobilePhone = ParseString(row, 5),
                                    OfficePhone = ParseString(row, 6),
                                    TitleCode = ParseString(row, 7),
                                    RowNumber = currentRow,
                                };

                                // Both name checks run, so a row missing both names gets "First
                                // Name is Required. Last Name is Required. " as its message.
                                if (string.IsNullOrWhiteSpace(data.FirstName) || string.IsNullOrWhiteSpace(data.LastName))
                                {
                                    string message = "";
                                    if (string.IsNullOrWhiteSpace(data.FirstName))
                                    {
                                        message += "First Name is Required. ";
                                    }
                                    if (string.IsNullOrWhiteSpace(data.LastName))
                                    {
                                        message += "Last Name is Required. ";
                                    }

                                    // The key is the one-based sheet line: the row at index 1 is
                                    // reported as Error-Line2.
                                    report.Add($"Error-Line{currentRow + 1}", message);
                                    failureCount++;
                                }
                                else
                                    rowsOut.Add(data);
                            }

                            // Advanced here only on the normal path; the catch below advances
                            // currentRow itself with ++currentRow.
                            currentRow++;
                        }
                        catch (Exception ex)
                        {
                            report.Add($"Error-Line{++currentRow}", ex.Message);
                            failureCount++;
                        }
                    }

                    #region Validation
                    // The title step runs only when at least one row passed the name check.
                    if(rowsOut.Count > 0)
                    {
                        // Import missing titles.
                        List<ICode> codeTitles = db.CodeTitle.ToList();

                        // Titles from the rows that match neither a trimmed Code nor a trimmed
                        // Description; the comparison is case-sensitive, so "mgr" does not match
                        // an existing "MGR".
                        var missingTitles = rowsOut
                            .Where(a => !string.IsNullOrWhiteSpace(a.TitleCode))
                            .Select(a => a.TitleCode)
                            .Distinct()
                            .ToList()
                            .Except(codeTitles.Select(a => a.Code.Trim())
                            .Union(codeTitles.Select(a => a.Description.Trim())));

                        // New titles continue after the highest sequence: with a maximum of 5, two
                        // new titles get 6 and 7; an empty table starts at 1.
                        var maxSequence = codeTitles.Count > 0 ? codeTitles.Max(a => a.Sequence) : 0;
                        foreach(var newTitle in missingTitles)
                        {
                            ICode t = db.CodeTitle.New();
                            t.Code = newTitle;
                            t.Description = newTitle;
                            t.Active = true;
                            t.Sequence = ++maxSequence;
                            db.CodeTitle.Add(t);
                        }

                        // Saved before contacts are inserted, so the title lookup further down
                        // finds the titles added here.
                        db.SaveChanges();
                    }


                    // Existing contacts as "Last,First-Company" strings, for example
                    // "Smith,Jane-42"; this key is built the same way in each place it is checked.
                    var currentContacts = db.Contact.Select(c => c.LastName + "," + c.FirstName + "-" + c.CompanyID).ToList();
                    var companies = db.Company.Select(c => c.IDCompany).ToList();
                    foreach (var i in rowsOut)
                    {
                        IContact<TKey> contact = null;
                        try
                        {
                            // Must refer to a company.
                            if (companies.Contains(i.CompanyID) && !currentContacts.Contains(i.LastName + "," + i.FirstName + "-" + i.CompanyID))
                            {
                                contact = this.db.Contact.New();
                                contact.CompanyID = i.CompanyID;
                                contact.FirstName = i.FirstName;
                                contact.LastName = i.LastName;
                                contact.Active = i.Active;
                                contact.EmailAddress = i.EmailAddress;
                                contact.MobilePhone = i.MobilePhone;
                                contact.OfficePhone = i.OfficePhone;
                                // Stores the table's Code for a title matched by either code or
                                // description, so a sheet that gives "Manager" saves the code
                                // whose description is "Manager".
                                contact.TitleCode = !string.IsNullOrWhiteSpace(i.TitleCode) 
                                    ? db.CodeTitle.Where(a => a.Code.Trim() == i.TitleCode || a.Description.Trim() == i.TitleCode).FirstOrDefault().Code 
                                    : null;

                                db.Contact.Add(contact);
                                // Saving per contact limits a database error to its own row.
                                db.SaveChanges();
                                // Recording the key here rejects a later row in the same file that
                                // has the same names and company.
                                currentContacts.Add(i.LastName + "," + i.FirstName + "-" + i.CompanyID);
                                successCount++;
                                // Detaching keeps the saved contact out of the change tracker for
                                // the SaveChanges calls on later rows.
                                db.Entry(contact).State = EntityState.Detached;
                            }
                            else
                            {
                                string message = "";
                                // Both reasons can appear in one message when the company is
                                // unknown and the key also matches.
                                if (!companies.Contains(i.CompanyID))
                                {
                                    message += "Company ID is not valid. ";
                                }

                                if (currentContacts.Contains(i.LastName + "," + i.FirstName + "-" + i.CompanyID))
                                {
                                    message += "Contact already exists.";
                                }

                                report.Add($"Error-Line{i.RowNumber + 1}", message);
                                failureCount++;
                            }
                        }
                        catch (Microsoft.EntityFrameworkCore.DbUpdateException ex)
                        {
                            // Reports the inner exception's message from the failed save.
                            report.Add($"Error-Line{i.RowNumber + 1}", ex.InnerException.Message);
                            failureCount++;
                            if (contact != null)
                            {
                                // Removes the unsaved contact from the context so the next row's
                                // SaveChanges does not try to insert it again.
                                this.db.Contact.Remove(contact);
                            }

                            db.Entry(contact).State = EntityState.Detached;
                        }
                        catch (System.Exception ex)
                        {
                            report.Add($"Error-Line{i.RowNumber + 1}", ex.Message);
                            failureCount++;
                            if (contact != null)
                            {
                                this.db.Contact.Remove(contact);
                            }

                            db.Entry(contact).State = EntityState.Detached;
                        }
                    }

                    // rows is LastRowNum, so a header plus three data rows reports 3 attempted,
                    // counting blank rows too.
                    report.Add("Success",
                        $"Records Attempted: {rows}\n" +
                        $"Records Imported: {successCount}\n" +
                        $"Records Rejected: {failureCount}"
                    );
                    return report;
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Reached by exceptions outside the per-row handlers, such as a stream that is not
                // a valid workbook; any row errors already added stay in the report.
                report.Add(
                    "ERROR",
                    $"An unforseen error occurred.\nError Message: {ex.Message}"
                );

                return report;
            }
        }
    }
}

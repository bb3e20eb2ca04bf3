using ContactImport;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Talrenia.Contact.Imports;
using Xunit;

namespace Talrenia.Contact.Tests
{
    /// <summary>
    /// Runs the contact import through the example host's context on a fresh SQLite file.
    /// </summary>
    public class ContactImportTests : IDisposable
    {
        private static readonly object[] Header =
            { "CompanyID", "FirstName", "LastName", "Active", "EmailAddress", "MobilePhone", "OfficePhone", "TitleCode" };

        /// <summary>
        /// A new Guid per instance keeps each test's database apart from every other.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), $"contacts-{Guid.NewGuid()}.db");
        private readonly ContactDbContext db;

        public ContactImportTests()
        {
            // Pooling=False makes disposing the context close the file so Dispose can delete it; a
            // pooled connection could keep it open.
            db = new ContactDbContext($"Data Source={path};Pooling=False");
            db.Database.EnsureCreated();
        }

        public void Dispose()
        {
            db.Dispose();
            File.Delete(path);
        }

        #region Helpers
        /// <summary>
        /// Writes the rows to a one-sheet workbook (null leaves the cell out) and imports it.
        /// </summary>
        private Dictionary<string, string> Import(int? companyId, params object[][] rows)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Contacts");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // A null matches no case and leaves the cell out; so would an int, which is
                    // why numbers are written as doubles such as 1d.
                    switch (rows[r][c])
                    {
                        case string text: row.CreateCell(c).SetCellValue(text); break;
                        case double number: row.CreateCell(c).SetCellValue(number); break;
                        case bool flag: row.CreateCell(c).SetCellValue(flag); break;
                    }
                }
            }

            var stream = new MemoryStream();
            // Passing true leaves the stream open after writing, and rewinding it lets Run read
            // from the start.
            workbook.Write(stream, true);
            stream.Position = 0;
            return new BaseContactImportLogic<int>(companyId, db).Run(stream);
        }

        private static string Summary(int attempted, int imported, int rejected)
        {
            return $"Records Attempted: {attempted}\nRecords Imported: {imported}\nRecords Rejected: {rejected}";
        }
        #endregion

        [Fact]
        public void ImportsContactsAndReportsSuccess()
        {
            // The rows trace the parsers: " Bob " trims to Bob, the text false reads as false, and
            // the number 5551234d comes back as the text 5551234.
            var report = Import(null, Header,
                new object[] { 1d, "Ann", "Lee", true, "ann@example.com", 5551234d, "555-0001", "MGR" },
                new object[] { 2d, " Bob ", "Ray", "false", "bob@example.com", null, null, null });

            Assert.Equal(Summary(2, 2, 0), Assert.Single(report, e => e.Key == "Success").Value);
            var contacts = db.Contact.OrderBy(c => c.IDContact).ToList();
            Assert.Equal(2, contacts.Count);
            Assert.Equal((1, "Ann", "Lee", true, "ann@example.com", "5551234", "555-0001", "MGR"),
                (contacts[0].CompanyID, contacts[0].FirstName, contacts[0].LastName, contacts[0].Active,
                 contacts[0].EmailAddress, contacts[0].MobilePhone, contacts[0].OfficePhone, contacts[0].TitleCode));
            Assert.Equal((2, "Bob", false, null), (contacts[1].CompanyID, contacts[1].FirstName, contacts[1].Active, contacts[1].TitleCode));
        }

        [Fact]
        public void WrongHeaderOrNoWorkbookStopsTheImport()
        {
            // Company does not match CompanyID, so the report holds only Format and no contact is
            // stored.
            var wrongHeader = Import(1, new object[] { "Company", "FirstName" },
                new object[] { 1d, "Ann", "Lee", true, "ann@example.com" });
            Assert.Equal(new[] { "Format" }, wrongHeader.Keys);

            var noWorkbook = new BaseContactImportLogic<int>(1, db).Run(new MemoryStream(Encoding.UTF8.GetBytes("not a workbook")));
            Assert.Equal(new[] { "ERROR" }, noWorkbook.Keys);
            Assert.Empty(db.Contact);
        }

        [Fact]
        public void RejectsMissingNamesUnknownCompaniesAndDuplicates()
        {
            Import(null, Header, new object[] { 1d, "Ann", "Lee", true, "ann@example.com" });

            var report = Import(null, Header,
                new object[] { 1d, null, "Lee", true, "a@example.com" },
                new object[] { 1d, "Ann", null, true, "b@example.com" },
                new object[] { 9d, "Cal", "Moe", true, "c@example.com" },
                new object[] { 1d, "Ann", "Lee", true, "d@example.com" },
                new object[] { 2d, "Dee", "Fox", true, "e@example.com" },
                new object[] { 2d, "Dee", "Fox", true, "f@example.com" });

            Assert.Equal("First Name is Required. ", report["Error-Line2"]);
            Assert.Equal("Last Name is Required. ", report["Error-Line3"]);
            Assert.Equal("Company ID is not valid. ", report["Error-Line4"]);
            Assert.Equal("Contact already exists.", report["Error-Line5"]);
            Assert.Equal("Contact already exists.", report["Error-Line7"]);
            Assert.Equal(Summary(6, 1, 5), report["Success"]);
            Assert.Equal(2, db.Contact.Count());
        }

        [Fact]
        public void AddsUnmatchedTitlesAndMatchesByCodeOrDescription()
        {
            // A stored description with padding still matches its trimmed text.
            db.CodeTitle.Find("MGR").Description = " Manager ";
            db.SaveChanges();

            var report = Import(1, Header,
                new object[] { null, "Ann", "Lee", true, "a@example.com", null, null, "Manager" },
                new object[] { null, "Bob", "Ray", true, "b@example.com", null, null, "MGR" },
                new object[] { null, "Cal", "Moe", true, "c@example.com", null, null, "Engineer" });

            Assert.Equal(Summary(3, 3, 0), report["Success"]);
            // Manager matched the padded description and MGR matched the code, so only Engineer is
            // new, with its text as Code and the next Sequence, 2.
            Assert.Equal(new[] { ("MGR", 1), ("Engineer", 2) },
                db.CodeTitle.OrderBy(t => t.Sequence).AsEnumerable().Select(t => (t.Code, t.Sequence)));
            Assert.Equal(new[] { (1, "MGR"), (1, "MGR"), (1, "Engineer") },
                db.Contact.OrderBy(c => c.IDContact).AsEnumerable().Select(c => (c.CompanyID, c.TitleCode)));
        }

        [Fact]
        public void ReportsCellsThatDoNotParseAndRowsTheDatabaseRefuses()
        {
            // Company 1 is passed, yet the x in the CompanyID cell still fails to parse. The text
            // maybe fails the bool parse, and the row without an email reaches SQLite and breaks
            // its NOT NULL rule.
            var report = Import(1, Header,
                new object[] { "x", "Ann", "Lee", true, "a@example.com" },
                new object[] { 1d, "Bob", "Ray", "maybe", "b@example.com" },
                new object[] { 1d, "Eve", "Poe", true, null },
                new object[] { 1d, "Cal", "Moe", true, "c@example.com" });

            Assert.Contains("'x'", report["Error-Line2"]);
            Assert.Contains("maybe", report["Error-Line3"]);
            Assert.Contains("NOT NULL", report["Error-Line4"]);
            Assert.Equal(Summary(4, 1, 3), report["Success"]);
            // Cal on the last line is stored, so the refused insert before it neither stays nor
            // blocks later rows.
            Assert.Equal("Cal", Assert.Single(db.Contact).FirstName);
        }
    }
}

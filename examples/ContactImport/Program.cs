/*
 * Imports one workbook into contacts.db, creating the database with its seed rows if absent, then
 * prints the import report and every stored contact and job title.
 */
using ContactImport;
using System;
using System.IO;
using System.Linq;
using Talrenia.Contact.Imports;

// Usage: ContactImport <workbook.xlsx> [companyId]; the database is contacts.db in the current directory.
if (args.Length < 1)
{
    Console.Error.WriteLine("Usage: ContactImport <workbook.xlsx> [companyId]");
    return 1;
}

// int.Parse throws on a non-numeric second argument; without one, null is passed and the rows
// supply their own CompanyID.
int? companyId = args.Length > 1 ? int.Parse(args[1]) : null;
using var db = new ContactDbContext("Data Source=contacts.db");
db.Database.EnsureCreated();

using (var stream = File.OpenRead(args[0]))
{
    foreach (var entry in new BaseContactImportLogic<int>(companyId, db).Run(stream))
    {
        Console.WriteLine($"{entry.Key}: {entry.Value}");
    }
}

Console.WriteLine("Contacts:");
foreach (var c in db.Contact.OrderBy(c => c.IDContact))
{
    Console.WriteLine($"  {c.CompanyID} {c.FirstName} {c.LastName} active={c.Active} {c.EmailAddress} {c.TitleCode}");
}
Console.WriteLine("Job titles:");
foreach (var t in db.CodeTitle.OrderBy(t => t.Sequence))
{
    Console.WriteLine($"  {t.Code} {t.Description} {t.Sequence}");
}
return 0;

using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Talrenia.Common.Excel
{
    /// <summary>
    /// Base of a sheet import: the template's properties, in declaration order, are the sheet's
    /// columns, and the cell parsers read one row's values.
    /// </summary>
    public abstract class ImportBase
    {
        /// <summary>
        /// A class whose public properties name the sheet's columns; their values are an example row.
        /// </summary>
        public interface IColumnFormatTemplate
        {
        }

        private readonly IColumnFormatTemplate template;
        private readonly DataFormatter formatter = new DataFormatter();

        protected ImportBase(IColumnFormatTemplate template)
        {
            this.template = template;
        }

        public abstract Dictionary<string, string> Run(Stream file);

        #region Parsing
        /// <summary>
        /// True when header cell i holds the name of the template's property i.
        /// </summary>
        protected bool CheckFormat(IRow headerRow)
        {
            if (headerRow == null)
            {
                return false;
            }

            var columns = template.GetType().GetProperties().OrderBy(p => p.MetadataToken).ToList();
            for (int i = 0; i < columns.Count; i++)
            {
                if (!string.Equals(ParseString(headerRow, i), columns[i].Name, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The cell's text as it shows, trimmed; null when the cell is missing or blank.
        /// </summary>
        protected string ParseString(IRow row, int column)
        {
            string text = formatter.FormatCellValue(row.GetCell(column))?.Trim();
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>
        /// A boolean cell, or the text true or false; missing or blank is false.
        /// </summary>
        protected bool ParseBool(IRow row, int column)
        {
            // A boolean cell shows as TRUE or FALSE.
            string text = ParseString(row, column);
            return text != null && bool.Parse(text);
        }

        /// <summary>
        /// The cell's text converted to TKey; null when the cell is missing or blank.
        /// </summary>
        protected TKey? ParseKey<TKey>(IRow row, int column) where TKey : struct
        {
            string text = ParseString(row, column);
            if (text == null)
            {
                return null;
            }

            try
            {
                return (TKey)TypeDescriptor.GetConverter(typeof(TKey)).ConvertFromInvariantString(text);
            }
            catch (Exception ex)
            {
                throw new FormatException($"'{text}' is not a valid {typeof(TKey).Name}.", ex);
            }
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TopDown.OpenXml
{
    /// <summary>
    /// Writes a table to an .xlsx workbook with a single sheet: a header row from the columns,
    /// then one row per data row. Numbers become numeric cells and anything else an inline string.
    /// </summary>
    public class OpenXmlExport
    {
        private const string SheetName = "Export";

        /// <summary>
        /// Creates or overwrites the workbook at path. A file that is open elsewhere makes
        /// SpreadsheetDocument.Create throw an IOException, which is left to the caller.
        /// </summary>
        public void CreatePackage(string path, List<ExportColumn> columns, List<IList<object>> rows)
        {
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();

                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var sheetData = new SheetData();

                var headerRow = new Row { RowIndex = 1U };
                for (int i = 0; i < columns.Count; i++)
                {
                    headerRow.Append(CreateCell(GetReference(i, 1), columns[i].Header));
                }

                sheetData.Append(headerRow);

                uint rowIndex = 2;
                foreach (var values in rows)
                {
                    var row = new Row { RowIndex = rowIndex };
                    for (int i = 0; i < values.Count; i++)
                    {
                        row.Append(CreateCell(GetReference(i, rowIndex), values[i]));
                    }

                    sheetData.Append(row);
                    rowIndex++;
                }

                worksheetPart.Worksheet = new Worksheet(sheetData);

                var sheets = workbookPart.Workbook.AppendChild(new Sheets());
                sheets.Append(new Sheet
                {
                    Id = workbookPart.GetIdOfPart(worksheetPart),
                    SheetId = 1U,
                    Name = SheetName
                });

                workbookPart.Workbook.Save();
            }
        }

        private static Cell CreateCell(string reference, object value)
        {
            var cell = new Cell { CellReference = reference };
            if (value is int || value is long || value is float || value is double || value is decimal)
            {
                cell.DataType = CellValues.Number;
                cell.CellValue = new CellValue(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else
            {
                cell.DataType = CellValues.InlineString;
                cell.InlineString = new InlineString(new Text(Convert.ToString(value, CultureInfo.InvariantCulture)));
            }

            return cell;
        }

        private static string GetReference(int columnIndex, uint rowIndex)
        {
            // Column letters count in base 26 with no zero: A..Z, AA..AZ and so on.
            var letters = string.Empty;
            int number = columnIndex + 1;
            while (number > 0)
            {
                int remainder = (number - 1) % 26;
                letters = (char)('A' + remainder) + letters;
                number = (number - 1) / 26;
            }

            return letters + rowIndex.ToString(CultureInfo.InvariantCulture);
        }
    }
}

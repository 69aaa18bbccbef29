// Stand-in for Excel's COM interop library (Microsoft.Office.Interop.Excel): Excel can't be had here.
// It holds only the members that HMIListGenerator's xml_xls.cs and Motohawk.cs call, and does their work with NPOI:
// it opens .xls, .xlsx and .xlsm files and saves a workbook as .xls, .xlsx or .xlsm.
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public enum XlFileFormat { xlOpenXMLWorkbook = 51, xlOpenXMLWorkbookMacroEnabled = 52, xlExcel8 = 56 }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }

        public void Quit() { }
    }

    public class Workbooks
    {
        /// <summary>A new workbook with one empty sheet.</summary>
        public Workbook Add(object Template)
        {
            IWorkbook book = new HSSFWorkbook();
            book.CreateSheet("Tabelle1");
            return new Workbook(book);
        }

        public Workbook Open(object Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            using (FileStream stream = File.OpenRead((string)Filename))
                return new Workbook(WorkbookFactory.Create(stream));
        }
    }

    public class Workbook
    {
        IWorkbook book;

        internal Workbook(IWorkbook book) { this.book = book; }

        public Sheets Sheets { get { return new Sheets(book); } }
        public bool CheckCompatibility { get; set; }

        /// <summary>
        /// Writes the workbook in the format that FileFormat names; any other FileFormat value
        /// takes the format from the file name's extension.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, object AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            string filename = (string)Filename;
            string extension = Path.GetExtension(filename).ToLowerInvariant();
            XlFileFormat format = FileFormat is XlFileFormat ? (XlFileFormat)FileFormat
                : extension == ".xlsx" ? XlFileFormat.xlOpenXMLWorkbook
                : extension == ".xlsm" ? XlFileFormat.xlOpenXMLWorkbookMacroEnabled
                : XlFileFormat.xlExcel8;

            IWorkbook target = book;
            if ((format == XlFileFormat.xlExcel8) != (book is HSSFWorkbook))
            {
                target = format == XlFileFormat.xlExcel8 ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
                copy(book, target);
            }
            if (target is XSSFWorkbook)
            {
                ((XSSFWorkbook)target).Package.ReplaceContentType(
                    format == XlFileFormat.xlOpenXMLWorkbookMacroEnabled ? XSSFRelation.WORKBOOK.ContentType : XSSFRelation.MACROS_WORKBOOK.ContentType,
                    format == XlFileFormat.xlOpenXMLWorkbookMacroEnabled ? XSSFRelation.MACROS_WORKBOOK.ContentType : XSSFRelation.WORKBOOK.ContentType);
            }
            using (FileStream stream = File.Create(filename))
                target.Write(stream);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }

        /// <summary>Copies sheets, cell values, row heights and hidden rows and columns.</summary>
        static void copy(IWorkbook source, IWorkbook target)
        {
            for (int s = 0; s < source.NumberOfSheets; s++)
            {
                ISheet from = source.GetSheetAt(s);
                ISheet to = target.CreateSheet(from.SheetName);
                int lastColumn = 0;
                for (int r = from.FirstRowNum; r <= from.LastRowNum; r++)
                {
                    IRow row = from.GetRow(r);
                    if (row == null)
                        continue;
                    IRow newRow = to.CreateRow(r);
                    newRow.Height = row.Height;
                    newRow.ZeroHeight = row.ZeroHeight;
                    lastColumn = System.Math.Max(lastColumn, row.LastCellNum);
                    foreach (ICell cell in row.Cells)
                    {
                        ICell newCell = newRow.CreateCell(cell.ColumnIndex);
                        CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                        if (type == CellType.Numeric)
                            newCell.SetCellValue(cell.NumericCellValue);
                        else if (type == CellType.Boolean)
                            newCell.SetCellValue(cell.BooleanCellValue);
                        else if (type == CellType.String)
                            newCell.SetCellValue(cell.StringCellValue);
                    }
                }
                for (int c = 0; c < lastColumn; c++)
                    to.SetColumnWidth(c, from.GetColumnWidth(c));
                // A hidden column may lie beyond the cells (256 is the .xls limit).
                for (int c = 0; c < 256; c++)
                    if (from.IsColumnHidden(c))
                        to.SetColumnHidden(c, true);
            }
        }
    }

    public class Sheets
    {
        IWorkbook book;

        internal Sheets(IWorkbook book) { this.book = book; }

        /// <summary>A sheet by its 1-based number.</summary>
        public object this[object Index]
        {
            get { return new Worksheet(book.GetSheetAt((int)Index - 1)); }
        }
    }

    public class Worksheet
    {
        ISheet sheet;

        internal Worksheet(ISheet sheet) { this.sheet = sheet; }

        public Range Cells { get { return new Range(sheet, 0, 0); } }
    }

    /// <summary>
    /// A sheet's cells, or one cell of it; cells are addressed 1-based. A text written with a
    /// leading apostrophe is stored as text without it, and an empty text leaves the cell empty.
    /// </summary>
    public class Range
    {
        ISheet sheet;
        int row, column;

        internal Range(ISheet sheet, int row, int column)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
        }

        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(sheet, (int)RowIndex - 1, (int)ColumnIndex - 1); }
            set { new Range(sheet, (int)RowIndex - 1, (int)ColumnIndex - 1).Value = value; }
        }

        /// <summary>Null for an empty cell, a double for a number, else the cell's text.</summary>
        public object Value
        {
            get
            {
                ICell cell = sheet.GetRow(row)?.GetCell(column);
                if (cell == null)
                    return null;
                CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                if (type == CellType.Blank)
                    return null;
                if (type == CellType.Numeric)
                    return cell.NumericCellValue;
                if (type == CellType.Boolean)
                    return cell.BooleanCellValue;
                return cell.StringCellValue;
            }
            set
            {
                string text = value?.ToString() ?? "";
                if (text == "")
                    return;
                IRow sheetRow = sheet.GetRow(row) ?? sheet.CreateRow(row);
                ICell cell = sheetRow.GetCell(column) ?? sheetRow.CreateCell(column);
                cell.SetCellValue(text.StartsWith("'") ? text.Substring(1) : text);
            }
        }
    }
}

// Stand-in for Syncfusion XlsIO, which no registry here serves: only the members that this library
// and the ExcelFileHandler stand-in call, written over ClosedXML, which does the xlsx work. The
// Syncfusion.Licensing stand-in accepts no key, so the workbook stays unlicensed, and each workbook
// saved while unlicensed gets one extra, last worksheet saying so.
using System;
using System.IO;
using ClosedXML.Excel;
using Syncfusion.Licensing;

namespace Syncfusion.XlsIO
{
    public interface IWorksheet
    {
        /// <summary>
        /// The used range. Its indexers are absolute and 1-based, whatever range they are read from.
        /// </summary>
        IRange Range { get; }
    }

    public interface IRange
    {
        IRange this[int row, int column] { get; }

        IRange this[string address] { get; }

        /// <summary>
        /// The shown text of the first cell, empty where the cell is empty. Setting it writes text.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// The first cell's comment, or null where it has none.
        /// </summary>
        IComment Comment { get; }

        IComment AddComment();

        int LastRow { get; }

        /// <summary>
        /// Styles every cell of the range.
        /// </summary>
        IStyle CellStyle { set; }
    }

    public interface IComment
    {
        IRichTextString RichText { get; }

        void Remove();
    }

    public interface IRichTextString
    {
        string Text { get; set; }
    }

    public interface IStyle
    {
        XLAlignmentHorizontalValues HorizontalAlignment { get; set; }

        /// <summary>
        /// The line drawn around and between the styled cells.
        /// </summary>
        XLBorderStyleValues Borders { get; set; }
    }

    /// <summary>
    /// An xlsx workbook read from a stream.
    /// </summary>
    public sealed class Workbook : IDisposable
    {
        public const string UnlicensedSheetName = "Unlicensed";

        private readonly XLWorkbook _book;

        public Workbook(Stream stream)
        {
            _book = new XLWorkbook(stream);
        }

        /// <summary>
        /// Sheet index, 0-based.
        /// </summary>
        public IWorksheet this[int index] => new Worksheet(_book.Worksheet(index + 1));

        public IStyle CreateStyle() => new Style();

        public void SaveAs(Stream stream)
        {
            if (!SyncfusionLicenseProvider.IsLicensed && !_book.TryGetWorksheet(UnlicensedSheetName, out _))
            {
                _book.AddWorksheet(UnlicensedSheetName).Cell(1, 1).Value = "This workbook was created without a Syncfusion licence.";
            }
            _book.SaveAs(stream);
        }

        public void Dispose() => _book.Dispose();

        private sealed class Style : IStyle
        {
            public XLAlignmentHorizontalValues HorizontalAlignment { get; set; }

            public XLBorderStyleValues Borders { get; set; }
        }

        private sealed class Worksheet : IWorksheet
        {
            private readonly IXLWorksheet _sheet;

            public Worksheet(IXLWorksheet sheet) => _sheet = sheet;

            public IRange Range => new Range(_sheet.RangeUsed(XLCellsUsedOptions.Contents) ?? _sheet.Range(1, 1, 1, 1));
        }

        private sealed class Range : IRange
        {
            private readonly IXLRange _range;

            public Range(IXLRange range) => _range = range;

            public IRange this[int row, int column] => new Range(_range.Worksheet.Range(row, column, row, column));

            public IRange this[string address] => new Range(_range.Worksheet.Range(address));

            public string Text
            {
                get => _range.FirstCell().GetFormattedString();
                set => _range.FirstCell().Value = value;
            }

            public IComment Comment => _range.FirstCell().HasComment ? new Comment(_range.FirstCell()) : null;

            public IComment AddComment()
            {
                _range.FirstCell().CreateComment();
                return new Comment(_range.FirstCell());
            }

            public int LastRow => _range.RangeAddress.LastAddress.RowNumber;

            public IStyle CellStyle
            {
                set
                {
                    _range.Style.Alignment.Horizontal = value.HorizontalAlignment;
                    _range.Style.Border.OutsideBorder = value.Borders;
                    _range.Style.Border.InsideBorder = value.Borders;
                }
            }
        }

        private sealed class Comment : IComment, IRichTextString
        {
            private readonly IXLCell _cell;

            public Comment(IXLCell cell) => _cell = cell;

            public IRichTextString RichText => this;

            public string Text
            {
                get => _cell.GetComment().Text;
                set
                {
                    _cell.GetComment().ClearText();
                    _cell.GetComment().AddText(value);
                }
            }

            public void Remove() => _cell.Clear(XLClearOptions.Comments);
        }
    }
}

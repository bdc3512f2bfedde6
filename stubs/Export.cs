// Stand-in for the grid export library that OrdersController names, which needs a paid licence: writes the
// grid's columns and data as xlsx (ClosedXML), pdf (iTextSharp) or docx (Open XML SDK).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Syncfusion.JavaScript.Models;
using Syncfusion.XlsIO;
using Word = DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion
    {
        Excel2010
    }
}

namespace Syncfusion.JavaScript.Models
{
    public class GridProperties
    {
        public List<Column> Columns { get; set; }
    }

    public class Column
    {
        public string Field { get; set; }
        public string HeaderText { get; set; }
        public bool Visible { get; set; } = true;
    }
}

namespace Syncfusion.EJ.Export
{
    static class ExportFile
    {
        public static List<string[]> Rows(GridProperties grid, IEnumerable data, bool hiddenColumns)
        {
            var columns = grid.Columns.Where(c => c.Visible || hiddenColumns).ToList();
            return new[] { columns.Select(c => c.HeaderText).ToArray() }
                .Concat(data.Cast<object>().Select(item => columns.Select(c => Convert.ToString(item.GetType().GetProperty(c.Field).GetValue(item))).ToArray())).ToList();
        }

        public static void Send(MemoryStream file, string fileName, string contentType)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", "attachment; filename=" + fileName);
            response.BinaryWrite(file.ToArray());
            response.Flush();
            response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
    }

    public class ExcelExport
    {
        /// <summary>
        /// The template-column flag and the theme are ignored in this stub, which writes plain
        /// cells on Sheet1; Syncfusion's ExcelExport styles the sheet with the named theme.
        /// </summary>
        public void Export(GridProperties grid, IEnumerable data, string fileName, ExcelVersion version, bool isHideColumnIncude, bool isTemplateColumnIncluded, string theme)
        {
            var rows = ExportFile.Rows(grid, data, isHideColumnIncude);
            var file = new MemoryStream();
            using (var book = new XLWorkbook())
            {
                book.AddWorksheet("Sheet1").Cell(1, 1).InsertData(rows);
                book.SaveAs(file);
            }
            ExportFile.Send(file, fileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }
    }

    public class PdfExport
    {
        public void Export(GridProperties grid, IEnumerable data, string fileName)
        {
            var rows = ExportFile.Rows(grid, data, false);
            var file = new MemoryStream();
            var document = new Document();
            PdfWriter.GetInstance(document, file);
            document.Open();
            var table = new PdfPTable(rows[0].Length);
            foreach (string value in rows.SelectMany(r => r))
            {
                table.AddCell(value);
            }
            document.Add(table);
            document.Close();
            ExportFile.Send(file, fileName, "application/pdf");
        }
    }

    public class WordExport
    {
        public void Export(GridProperties grid, IEnumerable data, string fileName)
        {
            var rows = ExportFile.Rows(grid, data, false);
            var file = new MemoryStream();
            using (var document = WordprocessingDocument.Create(file, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var table = new Word.Table(new Word.TableGrid(rows[0].Select(v => new Word.GridColumn())));
                table.Append(rows.Select(r => new Word.TableRow(r.Select(v => new Word.TableCell(new Word.Paragraph(new Word.Run(new Word.Text(v))))))));
                document.AddMainDocumentPart().Document = new Word.Document(new Word.Body(table));
            }
            ExportFile.Send(file, fileName, "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
        }
    }
}

/*
 * Reads one worksheet of an Excel workbook into rows that map header text to cell text. The
 * constructor opens the workbook from the stream and selects the first sheet, with row 1 as the
 * header. SetWorksheet and SetHeaderRow can be chained before ParseSheet. Call SetWorksheet before
 * SetHeaderRow, because the header row is taken from whichever sheet is current at that moment.
 */
using ClosedXML.Excel;

namespace Elbetra.Shared.Util.Common;

public class ExcelWorkspace : IDisposable
{
    private readonly Stream _stream;
    private readonly XLWorkbook _workbook;
    
    private IXLWorksheet _worksheet;
    private IXLRow _headerRow;

    public ExcelWorkspace(Stream stream)
    {
        _stream = stream;
        _workbook = new XLWorkbook(_stream);
        _worksheet = _workbook.Worksheets.First();
        _headerRow = _worksheet.Row(1);
    }

    public ExcelWorkspace SetWorksheet(string name)
    {
        _worksheet = _workbook.Worksheet(name);
        return this;
    }
    
    public ExcelWorkspace SetHeaderRow(int rowNumber)
    {
        _headerRow = _worksheet.Row(rowNumber);
        return this;
    }
    
    public List<Dictionary<string, string>> ParseSheet()
    {
        var result = new List<Dictionary<string, string>>();
        
        // Only the header row itself is skipped, so used rows above it are returned as data too.
        foreach (var row in _worksheet.RowsUsed())
        {
            // Skip header row
            if (row == _headerRow) continue;

            var rowData = new Dictionary<string, string>();
            
            // Empty cells get no key, and two columns with the same header text overwrite each
            // other, so the later column wins.
            foreach (var cell in row.CellsUsed())
            {
                var columnHeader = _headerRow.Cell(cell.Address.ColumnNumber).GetString();
                rowData[columnHeader] =  cell.GetString(); // Key = Header, Value = Cell Value
            }
            
            result.Add(rowData);
        }        
        
        return result;
    }

    public void Dispose()
    {
        // The stream passed to the constructor is closed here as well.
        _stream.Dispose();
        _workbook.Dispose();
        GC.SuppressFinalize(this);
    }
}

/*
 * Reads values from comma-separated text held as one string. A row is found by its first cell (its
 * ID), and a column either by index or by name from the header row whose ID is "ID". Each lookup
 * re-splits the whole stored string into lines, picks the line, splits it into cells and indexes
 * them. Double-quoted cells may hold commas, newlines and doubled quotes. Failures travel as text
 * starting with "Error: " or "Notfound: ", and every later step passes that text through
 * unchanged, so a caller gets readable text instead of an exception.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSVReader
{
    private const char CELL_PARSER = ',';
    private const char LINE_PARSER = '\n';
    private const string HEADER_ID = "ID";

    //PRIVATE
    private string csvString = string.Empty;

    public void SetCSVData(string newString)
    {
        this.csvString = newString;
    }

    //Separates the csv data into rows
    public List<string> GetEscapedLines()
    {
        List<string> lines = new List<string>();

        // escaped means inside a quoted section, and doubleQuoted marks the quote that closed it;
        // both clear on the following character.
        bool escaped = false;
        bool doubleQuoted = false;
        string currentLine = string.Empty;

        // Empty data gives a one-item list holding the error text, never an empty list.
        if (string.IsNullOrEmpty(this.csvString))
        {
            Debug.Log("Error: Trying to get values with no csv data set.");
            lines.Add("Error: csv data undefined");
            return lines;
        }

        // Quote characters are kept in the line text; only newlines are split on. Example:
        // a,"x\ny",b\nc gives a,"x\ny",b and then c with a space appended, because the last line
        // always gets that trailing space.
        foreach (char charInString in this.csvString)
        {
            if (escaped && doubleQuoted)
            {
                escaped = false;
                doubleQuoted = false;
            }
            if (charInString == '"')
            {
                if (!escaped && !doubleQuoted)
                    escaped = true;
                else
                if (escaped && !doubleQuoted)
                    doubleQuoted = true;
            }

            if (charInString == LINE_PARSER)
            {
                if (escaped && !doubleQuoted)
                    currentLine += charInString.ToString();
                else
                {
                    lines.Add(currentLine);
                    currentLine = string.Empty;
                }
            }
            else
                currentLine += charInString.ToString();
        }

        //Just in case
        lines.Add(currentLine + " ");
        currentLine = string.Empty;

        return lines;
    }

    /// <summary>
    /// Matches the first line that starts with the ID followed by a comma, so the ID must be an
    /// unquoted first cell and a line with a single cell never matches.
    /// </summary>
    public string GetLineFromID(List<string> lines, string ID)
    {
        if (lines[0].StartsWith("Error: "))
            return lines[0];

        foreach (string line in lines)
            if (line.StartsWith(ID + CELL_PARSER))
                return line;

        Debug.LogError($"\"{ID}\" isn't within the IDs of the current csv data\nCSV data:\n{this.csvString}");
        return "Notfound: " + ID;
    }

    //Gets the cells of a single line
    public List<string> GetEscapedCells(string line)
    {
        List<string> cells = new List<string>();
        if (line.StartsWith("Notfound: ") || line.StartsWith("Error: "))
        {
            cells.Add(line);
            return cells;
        }

        // Uses the same quote tracking as GetEscapedLines, with exitEscape marking the character
        // right after a closing quote. Example "a""b",c: the first quote opens, the second closes
        // and sets exitEscape, the third is appended as a literal quote and keeps the cell quoted,
        // the fourth closes again and the comma splits, giving a"b and c.
        bool escaped = false;
        bool doubleQuoted = false;
        bool exitEscape = false;
        string currentCell = string.Empty;

        foreach (char charInLine in line)
        {
            if (escaped && doubleQuoted)
            {
                // A quote right after the closing one is an escaped quote: the cell stays quoted.
                escaped = charInLine == '"';
                doubleQuoted = false;
            }

            bool exit = false;
            if (exitEscape)
                exit = true;

            if (charInLine == '"')
            {
                if (exitEscape)
                    currentCell += charInLine;
                else
                {
                    if (!escaped && !doubleQuoted)
                        escaped = true;
                    else
                    if (escaped && !doubleQuoted)
                        doubleQuoted = true;

                    // Only a closing quote can start an escaped quote, so "" is an empty cell.
                    exitEscape = doubleQuoted;
                }
            }

            if (exit)
                exitEscape = false;

            if (charInLine == CELL_PARSER)
            {
                if (escaped && !doubleQuoted)
                    currentCell += charInLine.ToString();
                else
                {
                    // Cells added here keep their spaces; only the final cell is trimmed, which
                    // removes the space added to the last line.
                    cells.Add(currentCell);
                    currentCell = string.Empty;
                }
            }
            else
            if (charInLine != '"')
                currentCell += charInLine.ToString();
        }

        //Just in case
        cells.Add(currentCell.Trim());
        currentCell = string.Empty;

        return cells;
    }

    /// <summary>
    /// A column past the end of a short row reads as an empty string; the index must not be
    /// negative.
    /// </summary>
    public string GetCell(List<string> cells, int columnIndex)
    {
        if (cells[0].StartsWith("Notfound: ") || cells[0].StartsWith("Error: "))
            return cells[0];

        return columnIndex < cells.Count ? cells[columnIndex] : string.Empty;
    }

    public string GetCellFromCSV(string ID, int columnIndex)
    {
        return GetCell(GetEscapedCells(GetLineFromID(GetEscapedLines(), ID)), columnIndex);
    }

    /// <summary>
    /// The column index counts the ID column as 0, so the first data column is 1.
    /// </summary>
    public string Parse(string ID, string column)
    {
        List<string> headerRow = GetColumns();

        if (headerRow[0].StartsWith("Notfound: ") || headerRow[0].StartsWith("Error: "))
        {
            Debug.LogError($"Error: the header row couldn't be found in the provided csv data\nThe header row's ID must be \"{HEADER_ID}\".\nIf header row is missing, use GetCellFromCSV(string ID, int columnNumber) instead\nCSV Data:\n{this.csvString}");
            return "Error: language row not found";
        }

        bool hasLanguage = false;

        foreach (string header in headerRow)
            if (header == column)
                hasLanguage = true;

        if (!hasLanguage)
        {
            Debug.LogError("Error: the demanded header ID (" + column + ") doesn't exist in the csv data\n" + this.csvString);
            return "Error: language undefined";
        }

        return GetCell(GetEscapedCells(GetLineFromID(GetEscapedLines(), ID)), GetColumnIDIndex(column));
    }

    /// <summary>
    /// Returns backupString when the ID is absent, or when the cell is empty and backupIfBlank is
    /// set; an unknown column still returns Parse's error text.
    /// </summary>
    public string SafeParse(string ID, string column, string backupString = "", bool backupIfBlank = false)
    {
        if (IDExists(ID))
            if (backupIfBlank && Parse(ID, column) == string.Empty)
                return backupString;
            else
                return Parse(ID, column);

        return backupString;
    }

    public int GetColumnIDIndex(string column)
    {
        return GetColumns().IndexOf(column);
    }

    /// <summary>
    /// Takes the first cell of every line, with quotes removed, so "ID" from the header row is
    /// included.
    /// </summary>
    public List<string> GetIDs()
    {
        List<string> IDs = new List<string>();
        foreach (var line in GetEscapedLines())
            IDs.Add(GetEscapedCells(line)[0]);
        return IDs;
    }

    /// <summary>
    /// If the header row is missing, the single error entry is removed and the result is empty.
    /// </summary>
    public List<string> GetSimpleColumns()
    {
        List<string> columns = GetColumns();
        columns.RemoveAt(0);
        return columns;
    }

    public List<string> GetColumns()
    {
        return GetEscapedCells(GetLineFromID(GetEscapedLines(), HEADER_ID));
    }

    public bool IDExists(string ID)
    {
        return GetIDs().Contains(ID);
    }

    public static CSVReader New(string data)
    {
        CSVReader newReader = new CSVReader();
        newReader.SetCSVData(data);
        return newReader;
    }
}

using UnityEngine;


/// <summary>
/// Tables that return one Row by a string key.
/// </summary>
public interface DB
{
    /// <summary>
    /// Find a row from a single string in this database
    /// </summary>
    /// <param name="in_RowString">String used to find the requested row, given that there is a method to obtain the same string from an array to get this row</param>
    /// <returns>Return the row that has the correct identifier</returns>
    Row GetRow(string in_RowString);
}

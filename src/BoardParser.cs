/*
 * Reads a level text asset from Resources/Levels and builds the tile grid and the movement grid
 * that Board.Create takes. The constructor splits the file into board rows and special-block
 * lines. ParseTiles maps each board character to a TileType, and ParseMoving builds MoveProperties
 * for each character in SPECIAL_BLOCKS. A special character is defined by a Special line whose key
 * starts with it: the key's third character picks the moving type, its comma fields 2 to 4 give
 * the timings, and the part after '_' lists steps. Both parse methods size their grids
 * identically, so the results line up cell for cell.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class BoardParser
{
    private List<string> m_boardLines;
    private Dictionary<string, string> m_specialBlocksLines;
    private Dictionary<char, Board.TileType> m_typeMap;
    private Dictionary<char, Board.TileType> m_movingTypeMap;

    /// <summary>
    /// None of these characters is a key in m_typeMap, so GetTypeFromChar always sends them to the
    /// special lookup.
    /// </summary>
    private static readonly List<char> SPECIAL_BLOCKS = new List<char>()
    {
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'q', 'e', 'Q', 'E', 'm', 'M'
    };

    public BoardParser(string filename)
    {
        InitializeTypeMap();

        m_boardLines = new List<string>();
        m_specialBlocksLines = new Dictionary<string, string>();

        TextAsset asset = Resources.Load(string.Format("Levels/{0}", filename)) as TextAsset;

        // Splitting on both CR and LF with RemoveEmptyEntries accepts either line ending and drops
        // blank lines.
        string[] allLines = asset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        // Lines before any header count as board rows because isBoard starts true. The "Board" and
        // "Special" header lines switch sections and are not stored, and lines starting with '#'
        // are skipped in both sections.
        bool isBoard = true;
        bool isSpecial = false;

        for (int i = 0; i < allLines.Length; i++)
        {
            //ignore comments and empty lines
            if(allLines[i] == "Board")
            {
                isBoard = true;
                isSpecial = false;
            }
            else if (allLines[i] == "Special")
            {
                isBoard = false;
                isSpecial = true;
            }
            else if(!string.IsNullOrEmpty(allLines[i]) && allLines[i][0] != '#')
            {
                if(isBoard)
                {
                    m_boardLines.Add(allLines[i]);
                }
                else if(isSpecial)
                {
                    // A Special line looks like "1,r,0.5,0.3,1_R,R,L,L": the key before '_' names
                    // the block and its timings, and the value after it lists the steps.
                    // Dictionary.Add throws on a repeated key.
                    string[] parts = allLines[i].Split(new char[] { '_' });
                    m_specialBlocksLines.Add(parts[0], parts[1]);
                }
            }
        }
    }

    public Board.TileType[,] ParseTiles()
    {
        // Width is the longest row. The warning fires only for a row shorter than the longest seen
        // before it, so row lengths 5, 3, 6 warn for row 2 alone and give a width of 6. Row
        // numbers count board rows only, starting at 1.
        int rows = m_boardLines.Count;
        int columns = 0;

        for (int j = 0; j < m_boardLines.Count; j++)
        {
            if (m_boardLines[j].Length > columns)
            {
                columns = m_boardLines[j].Length;
            }

            if (m_boardLines[j].Length < columns)
            {
                Debug.LogWarning(string.Format("Inconsistent line length at line {0}", j + 1));
            }
        }

        Board.TileType[,] retVal = new Board.TileType[rows, columns];

        // Rows shorter than the width keep EMPTY in their trailing cells.
        for (int i = 0; i < retVal.GetLength(0); i++)
        {
            for (int j = 0; j < retVal.GetLength(1); j++)
            {
                retVal[i, j] = Board.TileType.EMPTY;
            }
        }

        for (int i = 0; i < m_boardLines.Count; i++)
        {
            for (int j = 0; j < m_boardLines[i].Length; j++)
            {
                retVal[i, j] = GetTypeFromChar(m_boardLines[i][j]);
            }
        }

        return retVal;
    }

    public Board.MoveProperties[,] ParseMoving()
    {
        int rows = m_boardLines.Count;
        int columns = 0;

        for (int j = 0; j < m_boardLines.Count; j++)
        {
            if (m_boardLines[j].Length > columns)
            {
                columns = m_boardLines[j].Length;
            }

            if (m_boardLines[j].Length < columns)
            {
                Debug.LogWarning(string.Format("Inconsistent line length at line {0}", j + 1));
            }
        }

        // Cells without a special character stay null, which Board reads as not moving.
        Board.MoveProperties[,] retVal = new Board.MoveProperties[rows, columns];

        for (int i = 0; i < m_boardLines.Count; i++)
        {
            for (int j = 0; j < m_boardLines[i].Length; j++)
            {
                char c = m_boardLines[i][j];
                if (SPECIAL_BLOCKS.Contains(c))
                {
                    foreach (KeyValuePair<string, string> kvp in m_specialBlocksLines)
                    {
                        // Only the first entry whose key starts with c is used, because of the
                        // break below.
                        if (kvp.Key[0] == c)
                        {
                            retVal[i, j] = new Board.MoveProperties();
                            retVal[i, j].currentIndex = 0;
                            retVal[i, j].timer = 0.0f;
                            // Uses fields 2, 3 and 4 of the comma-split key; InvariantCulture
                            // makes '.' the decimal separator whatever the device locale.
                            retVal[i, j].delay = float.Parse(kvp.Key.Split(new char[] { ',' })[2], CultureInfo.InvariantCulture);
                            retVal[i, j].duration = float.Parse(kvp.Key.Split(new char[] { ',' })[3], CultureInfo.InvariantCulture);
                            retVal[i, j].initialDelay = float.Parse(kvp.Key.Split(new char[] { ',' })[4], CultureInfo.InvariantCulture);
                            // With initialWait true and index 0, the first step fires after
                            // initialDelay and targets wayPoints[0].
                            retVal[i, j].initialWait = true;
                            retVal[i, j].wayPoints = new List<Vector2>();
                            string[] directions = kvp.Value.Split(new char[] { ',' });
                            // Each step moves a cursor starting from the block's own cell, so
                            // waypoints are absolute (column, row) cells. From row 2, column 3,
                            // "R,R,L,L" yields (4,2), (5,2), (4,2), (3,2). "I" or any unrecognised
                            // token repeats the current cell, which Board treats as a pause.
                            int x = j;
                            int y = i;
                            foreach (string direction in directions)
                            {
                                if (direction == "L")
                                {
                                    x--;
                                }
                                else if (direction == "R")
                                {
                                    x++;
                                }
                                else if (direction == "U")
                                {
                                    y--;
                                }
                                else if (direction == "D")
                                {
                                    y++;
                                }
                                else if (direction == "I")
                                {
                                    //Do nothing
                                }

                                retVal[i, j].wayPoints.Add(new Vector2(x, y));
                            }
                            break;
                        }
                    }
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Static tiles use m_typeMap, and m_movingTypeMap gives the moving variant of each letter for
    /// special blocks. PUSHABLE and PLAYER_START have no moving variant.
    /// </summary>
    private void InitializeTypeMap()
    {
        m_typeMap = new Dictionary<char, Board.TileType>();
        m_typeMap.Add('R', Board.TileType.BRUSH_RED);
        m_typeMap.Add('G', Board.TileType.BRUSH_GREEN);
        m_typeMap.Add('B', Board.TileType.BRUSH_BLUE);
        m_typeMap.Add('Y', Board.TileType.BRUSH_YELLOW);

        m_typeMap.Add('r', Board.TileType.COLOR_RED);
        m_typeMap.Add('g', Board.TileType.COLOR_GREEN);
        m_typeMap.Add('b', Board.TileType.COLOR_BLUE);
        m_typeMap.Add('y', Board.TileType.COLOR_YELLOW);

        m_typeMap.Add('X', Board.TileType.PLAYER_START);
        m_typeMap.Add('x', Board.TileType.PLAYER_START);

        m_typeMap.Add('O', Board.TileType.DIAMOND);
        m_typeMap.Add('o', Board.TileType.DIAMOND);

        m_typeMap.Add('W', Board.TileType.WALL);
        m_typeMap.Add('w', Board.TileType.WALL);

        m_typeMap.Add('.', Board.TileType.EMPTY);

        m_typeMap.Add('~', Board.TileType.KILLER);

        m_typeMap.Add('P', Board.TileType.PUSHABLE);

        m_typeMap.Add('C', Board.TileType.RESET_COLOR);
        m_typeMap.Add('c', Board.TileType.RESET_COLOR);

        m_movingTypeMap = new Dictionary<char, Board.TileType>();
        m_movingTypeMap.Add('R', Board.TileType.MOVING_BRUSH_RED);
        m_movingTypeMap.Add('G', Board.TileType.MOVING_BRUSH_GREEN);
        m_movingTypeMap.Add('B', Board.TileType.MOVING_BRUSH_BLUE);
        m_movingTypeMap.Add('Y', Board.TileType.MOVING_BRUSH_YELLOW);

        m_movingTypeMap.Add('r', Board.TileType.MOVING_COLOR_RED);
        m_movingTypeMap.Add('g', Board.TileType.MOVING_COLOR_GREEN);
        m_movingTypeMap.Add('b', Board.TileType.MOVING_COLOR_BLUE);
        m_movingTypeMap.Add('y', Board.TileType.MOVING_COLOR_YELLOW);

        m_movingTypeMap.Add('O', Board.TileType.MOVING_DIAMOND);
        m_movingTypeMap.Add('o', Board.TileType.MOVING_DIAMOND);

        m_movingTypeMap.Add('W', Board.TileType.MOVING_WALL);
        m_movingTypeMap.Add('w', Board.TileType.MOVING_WALL);

        m_movingTypeMap.Add('~', Board.TileType.MOVING_KILLER);

        m_movingTypeMap.Add('C', Board.TileType.MOVING_RESET_COLOR);
        m_movingTypeMap.Add('c', Board.TileType.MOVING_RESET_COLOR);
    }

    /// <summary>
    /// Plain characters map directly. A special character takes the moving type named by the third
    /// character of its first matching key, so "1,r,..." makes '1' a MOVING_COLOR_RED. Unknown
    /// characters, and special characters with no Special line, become EMPTY.
    /// </summary>
    private Board.TileType GetTypeFromChar(char input)
    {
        if (m_typeMap.ContainsKey(input))
        {
            return m_typeMap[input];
        }
        else if (SPECIAL_BLOCKS.Contains(input))
        {
            //return special block.
            foreach (KeyValuePair<string, string> kvp in m_specialBlocksLines)
            {
                if (kvp.Key[0] == input)
                {
                    // A letter missing from m_movingTypeMap, such as 'P', makes this indexer throw
                    // KeyNotFoundException.
                    return m_movingTypeMap[kvp.Key[2]];
                }
            }
        }

        return Board.TileType.EMPTY;
    }
}

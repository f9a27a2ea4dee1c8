/*
 * Keeps a level as three parallel grids indexed [row, column], that is [y, x]: tile types, the
 * spawned Block for each occupied cell, and movement settings for cells holding a moving block.
 * Create takes the grids built by BoardParser. CreateBoard then fetches a block from BlockManager
 * for every cell that is neither EMPTY nor PLAYER_START and places it with row 0 at the top.
 * UpdateMoving steps moving blocks along their waypoints, shifting tile, block and settings
 * together so the grids stay aligned. The remaining methods convert between cells and local
 * positions, test cells, and end or clear the level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Board : MonoBehaviour
{
    public enum TileType
    {
        EMPTY = 0,
        COLOR_LIGHTBLUE = 1,
        COLOR_BLUE = 2,
        COLOR_RED = 3,
        COLOR_GREEN = 4,
        COLOR_YELLOW = 5,

        MOVING_COLOR_LIGHTBLUE = 6,
        MOVING_COLOR_BLUE = 7,
        MOVING_COLOR_RED = 8,
        MOVING_COLOR_GREEN = 9,
        MOVING_COLOR_YELLOW = 10,

        BRUSH_BLUE = 11,
        BRUSH_RED = 12,
        BRUSH_GREEN = 13,
        BRUSH_YELLOW = 14,

        MOVING_BRUSH_BLUE = 15,
        MOVING_BRUSH_RED = 16,
        MOVING_BRUSH_GREEN = 17,
        MOVING_BRUSH_YELLOW = 18,

        KILLER = 19,
        DIAMOND = 20,
        WALL = 21,
        PLAYER_START = 22,
        RESET_COLOR = 23,
        MOVING_KILLER = 24,
        MOVING_DIAMOND = 25,
        MOVING_WALL = 26,
        MOVING_RESET_COLOR = 27,
        PUSHABLE = 28
    };

    /// <summary>
    /// Timing and route for one moving block. The instance travels with its block from cell to
    /// cell, so a non-null grid entry marks a cell whose block can move.
    /// </summary>
    public class MoveProperties
    {
        /// <summary>
        /// delay is the seconds between steps after the first one; duration is handed to
        /// MovingBlock.Move for each step.
        /// </summary>
        public float delay;
        public float duration;
        /// <summary>
        /// Index into wayPoints of the current target; it wraps to 0 after the last waypoint.
        /// </summary>
        public int currentIndex;
        public float timer;

        /// <summary>
        /// Absolute (column, row) cells, not offsets from the block.
        /// </summary>
        public List<Vector2> wayPoints;

        /// <summary>
        /// Seconds to wait before the first step; initialWait stays true until that step fires.
        /// </summary>
        public float initialDelay;
        public bool initialWait;
    }

    private int m_boardWidth;
    private int m_boardHeight;

    /// <summary>
    /// All three grids are sized [height, width]. m_blocks is null on EMPTY and PLAYER_START cells,
    /// and m_movingProperties is null on cells without a moving block.
    /// </summary>
    private TileType[,] m_tiles;
    private Block[,] m_blocks;
    private MoveProperties[,] m_movingProperties;

    public TileType[,] tiles { get { return m_tiles; } }
    public int width { get { return m_boardWidth; } }
    public int height { get { return m_boardHeight; } }

    /// <summary>
    /// Keeps both arrays by reference, so later UpdateTile and DestroyTile calls write into the
    /// caller's arrays. Height comes from dimension 0 and width from dimension 1, and
    /// movingProperties must have the same shape.
    /// </summary>
    public void Create(TileType[,] tiles, MoveProperties[,] movingProperties)
    {
        m_tiles = tiles;
        m_boardHeight = m_tiles.GetLength(0);
        m_boardWidth = m_tiles.GetLength(1);
        m_movingProperties = movingProperties;
        CreateBoard();
    }

    /// <summary>
    /// Scans row by row, left to right; every MoveBlock call on an occupied settings cell adds
    /// Time.deltaTime to its timer.
    /// </summary>
    public void UpdateMoving()
    {
        for (int j = 0; j < m_boardHeight; j++)
        {
            for (int i = 0; i < m_boardWidth; i++)
            {
                MoveBlock(i, j);
            }
        }
    }

    /// <summary>
    /// A block moves only into an EMPTY or PLAYER_START cell, or into a moving block's cell once
    /// that block, stepped first, has left; otherwise it stays put, and its waypoint index has
    /// still advanced unless a pushable or moving block was in the way.
    /// </summary>
    private void MoveBlock(int x, int y)
    {
        if (m_movingProperties[y, x] != null)
        {
            m_movingProperties[y, x].timer += Time.deltaTime;
            bool move = false;
            int old = m_movingProperties[y, x].currentIndex;
            // The first step fires after initialDelay and targets wayPoints[0] without advancing
            // the index; later steps fire every delay seconds and advance first. With three
            // waypoints the targets run 0, 1, 2, 0, 1, and so on.
            if (m_movingProperties[y, x].initialWait && m_movingProperties[y, x].timer >= m_movingProperties[y, x].initialDelay)
            {
                m_movingProperties[y, x].initialWait = false;
                move = true;
            }
            else if (!m_movingProperties[y, x].initialWait && m_movingProperties[y, x].timer >= m_movingProperties[y, x].delay)
            {
                if (m_movingProperties[y, x].currentIndex < m_movingProperties[y, x].wayPoints.Count - 1)
                {
                    m_movingProperties[y, x].currentIndex++;
                }
                else
                {
                    m_movingProperties[y, x].currentIndex = 0;
                }
                move = true;
            }
            if (move)
            {
                // The timer resets whenever a step fires, even if the block then stays put. A
                // waypoint equal to the current cell therefore acts as a pause of one delay.
                m_movingProperties[y, x].timer = 0.0f;
                int nextx = (int)m_movingProperties[y, x].wayPoints[m_movingProperties[y, x].currentIndex].x;
                int nexty = (int)m_movingProperties[y, x].wayPoints[m_movingProperties[y, x].currentIndex].y;

                if ((nextx != x || nexty != y) && (tiles[nexty, nextx] == TileType.EMPTY || tiles[nexty, nextx] == TileType.PLAYER_START))
                {
                    (m_blocks[y, x] as MovingBlock).Move(m_movingProperties[y, x].duration, GetTilePosition(nextx, nexty));
                    // The target receives the tile and block before the source is cleared; in the
                    // other order tiles[y, x] would already read EMPTY.
                    UpdateTile(nextx, nexty, tiles[y, x], m_blocks[y, x]);
                    UpdateTile(x, y, TileType.EMPTY, null);
                    // Settings move with the block, and the null test after the recursive call
                    // below depends on this.
                    m_movingProperties[nexty, nextx] = m_movingProperties[y, x];
                    m_movingProperties[y, x] = null;
                }
                else if (nextx != x || nexty != y)
                {
                    // Matches every MOVING_ tile type through its enum name.
                    if (tiles[nexty, nextx].ToString().ToLower().Contains("moving"))
                    {
                        // Recursively steps the occupying block first; the current block only
                        // follows if that block left, else it retries the same waypoint later.
                        MoveBlock(nextx, nexty);
                        if (m_movingProperties[nexty, nextx] == null)
                        {
                            (m_blocks[y, x] as MovingBlock).Move(m_movingProperties[y, x].duration, GetTilePosition(nextx, nexty));
                            UpdateTile(nextx, nexty, tiles[y, x], m_blocks[y, x]);
                            UpdateTile(x, y, TileType.EMPTY, null);
                            m_movingProperties[nexty, nextx] = m_movingProperties[y, x];
                            m_movingProperties[y, x] = null;
                        }
                        else
                        {
                            m_movingProperties[y, x].currentIndex = old;
                        }
                    }
                    else if (tiles[nexty, nextx] == TileType.PUSHABLE)
                    {
                        m_movingProperties[y, x].currentIndex = old;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true at the first live block whose class is Block or MovingBlock. It returns false
    /// when none is found, including after Clear has set the size to 0.
    /// </summary>
    public bool HasColorBlocks()
    {
        for (int j = 0; j < m_boardHeight; j++)
        {
            for (int i = 0; i < m_boardWidth; i++)
            {
                if (m_blocks[j, i] != null && m_blocks[j, i].alive)
                {
                    if (m_blocks[j, i].blockClass == Block.BlockClass.Block || m_blocks[j, i].blockClass == Block.BlockClass.MovingBlock)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan as HasColorBlocks, but looks only for live Diamond blocks.
    /// </summary>
    public bool HasDiamonds()
    {
        for (int j = 0; j < m_boardHeight; j++)
        {
            for (int i = 0; i < m_boardWidth; i++)
            {
                if (m_blocks[j, i] != null && m_blocks[j, i].alive && m_blocks[j, i].blockClass == Block.BlockClass.Diamond)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Each live block gets its own random Exit delay between 0 and 0.5, so the blocks leave
    /// staggered.
    /// </summary>
    public void Outro()
    {
        for (int j = 0; j < m_boardHeight; j++)
        {
            for (int i = 0; i < m_boardWidth; i++)
            {
                if (m_blocks[j, i] != null && m_blocks[j, i].alive)
                {
                    m_blocks[j, i].Exit(UnityEngine.Random.value * 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Deactivates block objects instead of destroying them. Zeroing the size makes UpdateMoving,
    /// HasColorBlocks, HasDiamonds and Outro loop zero times, while the grids themselves stay in
    /// place.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_boardHeight; i++)
        {
            for (int j = 0; j < m_boardWidth; j++)
            {
                if (m_blocks[i,j] != null)
                {
                    m_blocks[i, j].gameObject.SetActive(false);
                }
            }
        }
        
        m_boardWidth = 0;
        m_boardHeight = 0;
    }

    private void CreateBoard()
    {
        float tileWidth = BlockManager.BLOCK_WIDTH;
        float tileHeight = BlockManager.BLOCK_HEIGHT;

        m_blocks = new Block[m_boardHeight, m_boardWidth];

        for (int i = 0; i < m_boardHeight; i++)
        {
            for (int j = 0; j < m_boardWidth; j++)
            {
                TileType type = m_tiles[i, j];
                if (type != TileType.EMPTY &&  type != TileType.PLAYER_START)
                {
                    Block block = BlockManager.instance.GetBlock(type);
                    // Reset runs on every block handed out, before it is parented and positioned.
                    block.Reset();

                    block.transform.parent = transform;

                    // x grows with the column, and y falls from m_boardHeight * tileHeight as the
                    // row grows. With 4 rows and a tile size of 1, column 2, row 3 sits at (2, 1,
                    // 0), and row 0 sits at y = 4.
                    block.transform.localPosition = new Vector3(j * tileWidth, m_boardHeight * tileHeight - i * tileHeight, 0.0f);

                    m_blocks[i, j] = block;
                }
            }
        }
    }

    /// <summary>
    /// Returns the position of the first PLAYER_START cell in row order, or Vector3.zero when there
    /// is none.
    /// </summary>
    public Vector3 FindBallPosition()
    {
        float tileWidth = BlockManager.BLOCK_WIDTH;
        float tileHeight = BlockManager.BLOCK_HEIGHT;

        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                if (tiles[i, j] == TileType.PLAYER_START)
                {
                    return new Vector3(j * tileWidth, m_boardHeight * tileHeight - i * tileHeight, 0.0f);
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Uses the same formula as CreateBoard; coordinates outside the grid give Vector3.zero instead
    /// of throwing.
    /// </summary>
    public Vector3 GetTilePosition(int x, int y)
    {
        float tileWidth = BlockManager.BLOCK_WIDTH;
        float tileHeight = BlockManager.BLOCK_HEIGHT;

        if (y < tiles.GetLength(0) && y >= 0 && x < tiles.GetLength(1) && x >= 0)
        {
            return new Vector3(x * tileWidth, m_boardHeight * tileHeight - y * tileHeight, 0.0f);
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Inverts GetTilePosition by brute force: it rebuilds each cell's position and compares with
    /// Unity's Vector3 equality, which tolerates tiny float differences. It returns (column, row),
    /// or (0, 0) when nothing matches. With 4 rows and a tile size of 1, (2, 1, 0) gives (2, 3).
    /// </summary>
    public Vector2 GetTileIndex(Vector3 searchPosition)
    {
        float tileWidth = BlockManager.BLOCK_WIDTH;
        float tileHeight = BlockManager.BLOCK_HEIGHT;
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                Vector3 v = new Vector3(j * tileWidth, m_boardHeight * tileHeight - i * tileHeight, 0.0f);
                if (v == searchPosition)
                {
                    return new Vector2(j, i);
                }
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Sets only the type and the block and leaves movement settings untouched. A caller relocating
    /// a moving block must move its settings too, as MoveBlock does.
    /// </summary>
    public void UpdateTile(int x, int y, TileType newType, Block block)
    {
        m_tiles[y, x] = newType;
        m_blocks[y, x] = block;
    }

    /// <summary>
    /// Clears all three grids, so a moving block removed here is no longer stepped.
    /// </summary>
    public void DestroyTile(int x, int y)
    {
        m_tiles[y, x] = TileType.EMPTY;
        m_blocks[y, x] = null;
        m_movingProperties[y, x] = null;
    }

    /// <summary>
    /// Tries the four orthogonal neighbours in random order, each at most once, and returns the
    /// first one inside the grid that is EMPTY or PLAYER_START. When all four fail, found is false
    /// and (0, 0) is returned.
    /// </summary>
    public Vector2 FindEmptyNeighbour(int x, int y, out bool found)
    {
        List<Vector2> v = new List<Vector2>();

        v.Add(new Vector2(x - 1, y));
        v.Add(new Vector2(x + 1, y));
        v.Add(new Vector2(x, y - 1));
        v.Add(new Vector2(x, y + 1));

        while (v.Count > 0)
        {
            int i = UnityEngine.Random.Range(0, v.Count);
            Vector2 p = v[i];

            if (IsValidIndex((int)p.x, (int)p.y, true))
            {
                found = true;
                return p;
            }

            v.RemoveAt(i);
        }

        found = false;
        return Vector2.zero;
    }

    /// <summary>
    /// Bounds come from the tiles array dimensions, not the stored width and height. With empty
    /// set, PLAYER_START counts as free, matching the cells MoveBlock may enter.
    /// </summary>
    public bool IsValidIndex(int x, int y, bool empty = false)
    {
        if (x >= 0 && x < tiles.GetLength(1) && y >= 0 && y < tiles.GetLength(0))
        {
            if (empty)
            {
                return m_tiles[y, x] == TileType.EMPTY || m_tiles[y, x] == TileType.PLAYER_START;
            }
            else
            {
                return true;
            }
        }

        return false;
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools block objects per tile type. Init prebuilds every pool from the static table, then
/// publishes the instance. GetBlock hands out the first inactive block and activates it, or grows
/// that pool by one when all are in use. A block counts as free again once its GameObject is
/// deactivated; this class has no release method.
/// </summary>
public class BlockManager : ManagerBase
{
	/// <summary>
	/// Describes one pool: how many copies to prebuild, which prefab to load, and the class and
	/// color passed to Block.Init.
	/// </summary>
	private class BlockCacheEntry
	{
		public BlockCacheEntry() {}
		public int CacheSize { get; set; }
		public string ResourcePath { get; set; }
		public Block.BlockClass Class { get; set; }
		public Block.BlockColor BlockColor { get; set; }
	}

	public const float BLOCK_WIDTH = 2.85f;
	public const float BLOCK_HEIGHT = 1.0f;

	/// <summary>
	/// Holds one list per tile type, built only by CacheBlocks. It is null until Init runs, so
	/// GetBlock needs Init first.
	/// </summary>
	private Dictionary<Board.TileType, List<Block>> m_blockCache;

	/// <summary>
	/// Moving variants reuse the prefabs of their static counterparts and differ only in class,
	/// which picks the component CacheBlock adds. Only keys listed here get a pool. Totals: 172
	/// static blocks, 172 moving and 10 pushable, so Init instantiates 354 objects.
	/// </summary>
	private static readonly Dictionary<Board.TileType, BlockCacheEntry> BLOCK_CACHE_DEFINITION = new Dictionary<Board.TileType, BlockCacheEntry>()
	{
		{ Board.TileType.BRUSH_BLUE,   new BlockCacheEntry() { CacheSize = 3,  ResourcePath = "Prefabs/Blocks/BrushBlue",   Class = Block.BlockClass.Brush,            BlockColor = Block.BlockColor.Blue  } },
		{ Board.TileType.BRUSH_RED,    new BlockCacheEntry() { CacheSize = 3,  ResourcePath = "Prefabs/Blocks/BrushRed",    Class = Block.BlockClass.Brush,          	BlockColor = Block.BlockColor.Red   } },
		{ Board.TileType.BRUSH_GREEN,  new BlockCacheEntry() { CacheSize = 3,  ResourcePath = "Prefabs/Blocks/BrushGreen",  Class = Block.BlockClass.Brush,            BlockColor = Block.BlockColor.Green } },
		{ Board.TileType.BRUSH_YELLOW, new BlockCacheEntry() { CacheSize = 3,  ResourcePath = "Prefabs/Blocks/BrushYellow", Class = Block.BlockClass.Brush,            BlockColor = Block.BlockColor.Yellow} },
		{ Board.TileType.COLOR_BLUE,   new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockBlue",   Class = Block.BlockClass.Block,            BlockColor = Block.BlockColor.Blue  } },
		{ Board.TileType.COLOR_RED,    new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockRed",    Class = Block.BlockClass.Block,            BlockColor = Block.BlockColor.Red   } },
		{ Board.TileType.COLOR_GREEN,  new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockGreen",  Class = Block.BlockClass.Block,            BlockColor = Block.BlockColor.Green } },
		{ Board.TileType.COLOR_YELLOW, new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockYellow", Class = Block.BlockClass.Block,            BlockColor = Block.BlockColor.Yellow} },
        { Board.TileType.WALL,         new BlockCacheEntry() { CacheSize = 40, ResourcePath = "Prefabs/Blocks/BlockWall",   Class = Block.BlockClass.Wall,             BlockColor = Block.BlockColor.None  } },
		{ Board.TileType.DIAMOND,      new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockDiamond",Class = Block.BlockClass.Diamond,          BlockColor = Block.BlockColor.None  } },
        { Board.TileType.KILLER,       new BlockCacheEntry() { CacheSize = 10, ResourcePath = "Prefabs/Blocks/BlockKiller", Class = Block.BlockClass.Killer,           BlockColor = Block.BlockColor.None  } },
		{ Board.TileType.RESET_COLOR,  new BlockCacheEntry() { CacheSize = 10, ResourcePath = "Prefabs/Blocks/BlockResetColor", Class = Block.BlockClass.ResetColor,  BlockColor = Block.BlockColor.None  } },

		{ Board.TileType.MOVING_BRUSH_BLUE,   new BlockCacheEntry() { CacheSize = 3,  ResourcePath = "Prefabs/Blocks/BrushBlue",   Class = Block.BlockClass.MovingBrush,   BlockColor = Block.BlockColor.Blue  } },
		{ Board.TileType.MOVING_BRUSH_RED,    new BlockCacheEntry() { CacheSize = 3,  ResourcePath = "Prefabs/Blocks/BrushRed",    Class = Block.BlockClass.MovingBrush,   BlockColor = Block.BlockColor.Red   } },
		{ Board.TileType.MOVING_BRUSH_GREEN,  new BlockCacheEntry() { CacheSize = 3,  ResourcePath = "Prefabs/Blocks/BrushGreen",  Class = Block.BlockClass.MovingBrush,   BlockColor = Block.BlockColor.Green } },
		{ Board.TileType.MOVING_BRUSH_YELLOW, new BlockCacheEntry() { CacheSize = 3,  ResourcePath = "Prefabs/Blocks/BrushYellow", Class = Block.BlockClass.MovingBrush,   BlockColor = Block.BlockColor.Yellow} },
		{ Board.TileType.MOVING_COLOR_BLUE,   new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockBlue",   Class = Block.BlockClass.MovingBlock,   BlockColor = Block.BlockColor.Blue  } },
		{ Board.TileType.MOVING_COLOR_RED,    new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockRed",    Class = Block.BlockClass.MovingBlock,   BlockColor = Block.BlockColor.Red   } },
		{ Board.TileType.MOVING_COLOR_GREEN,  new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockGreen",  Class = Block.BlockClass.MovingBlock,   BlockColor = Block.BlockColor.Green } },
		{ Board.TileType.MOVING_COLOR_YELLOW, new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockYellow", Class = Block.BlockClass.MovingBlock,   BlockColor = Block.BlockColor.Yellow} },
		{ Board.TileType.MOVING_WALL,         new BlockCacheEntry() { CacheSize = 40, ResourcePath = "Prefabs/Blocks/BlockWall",   Class = Block.BlockClass.MovingWall,    BlockColor = Block.BlockColor.None  } },
		{ Board.TileType.MOVING_DIAMOND,      new BlockCacheEntry() { CacheSize = 20, ResourcePath = "Prefabs/Blocks/BlockDiamond",Class = Block.BlockClass.MovingDiamond, BlockColor = Block.BlockColor.None  } },
		{ Board.TileType.MOVING_KILLER,       new BlockCacheEntry() { CacheSize = 10, ResourcePath = "Prefabs/Blocks/BlockKiller", Class = Block.BlockClass.MovingKiller,  BlockColor = Block.BlockColor.None  } },
		{ Board.TileType.MOVING_RESET_COLOR,  new BlockCacheEntry() { CacheSize = 10, ResourcePath = "Prefabs/Blocks/BlockResetColor", Class = Block.BlockClass.MovingResetColor, BlockColor = Block.BlockColor.None  } },

        { Board.TileType.PUSHABLE,            new BlockCacheEntry() { CacheSize = 10, ResourcePath = "Prefabs/Blocks/BlockPushable", Class = Block.BlockClass.Pushable, BlockColor = Block.BlockColor.None  } },
	};

	public static BlockManager instance
	{
		get;
		private set;
	}

	public override void Init()
	{
		CacheBlocks();
		// Assigned only after all pools exist, so the instance is never published half-built.
		instance = this;
	}

	public Block GetBlock(Board.TileType type)
	{
		// A tile type with no pool yields null rather than an exception.
		if (m_blockCache.ContainsKey(type))
		{
			List<Block> cachedBlocks = m_blockCache[type];
			// Linear scan where the first inactive block wins, so the cost grows with the pool
			// size.
			for (int i = 0; i < cachedBlocks.Count; ++i)
			{
				// Note this relies heavily on the underlying prefab not deactivating itself
				if (!cachedBlocks[i].gameObject.activeSelf)
				{
					cachedBlocks[i].gameObject.SetActive(true);
					return cachedBlocks[i];
				}
			}

			// Cache couldn't find any inactive blocks, so cache a new one
			Block block = CacheBlock(BLOCK_CACHE_DEFINITION[type]);
			// The new block joins the pool for later reuse. Pools grow without bound and never
			// shrink.
			cachedBlocks.Add(block);
			block.gameObject.SetActive(true);
			return block;
		}
		return null;
	}

	private Block CacheBlock(BlockCacheEntry resource)
	{
		// Each pooled block is a fresh clone of the prefab, parented under the manager.
		GameObject go = Object.Instantiate(Resources.Load(resource.ResourcePath)) as GameObject;
		go.transform.parent = this.transform;
		// Deactivated at once so GetBlock treats it as free.
		go.SetActive(false);

		Block block = null;
		// Pushable gets PushableBlock, the six moving classes get MovingBlock, and every other
		// class gets a plain Block.
		switch(resource.Class)
		{
		case Block.BlockClass.Pushable:
			block = go.AddComponent<PushableBlock>();
			break;
		case Block.BlockClass.MovingBrush:
		case Block.BlockClass.MovingBlock:
		case Block.BlockClass.MovingDiamond:
		case Block.BlockClass.MovingWall:
		case Block.BlockClass.MovingKiller:
		case Block.BlockClass.MovingResetColor:
			block = go.AddComponent<MovingBlock>();
			break;
		default:
			block = go.AddComponent<Block>();
			break;
		}
		// Init runs while the object is still inactive.
		block.Init(resource.Class, resource.BlockColor);
		return block;
	}

	private void CacheBlocks()
	{
		m_blockCache = new Dictionary<Board.TileType, List<Block>>();
		foreach(KeyValuePair<Board.TileType, BlockCacheEntry> kv in BLOCK_CACHE_DEFINITION)
		{
			// The capacity matches the prebuilt count, e.g. 40 for WALL, so filling the list
			// causes no reallocation.
			List<Block> blocks = new List<Block>(kv.Value.CacheSize);

			for (int i = 0; i < kv.Value.CacheSize; ++i)
			{
				blocks.Add(CacheBlock(kv.Value));
			}
			m_blockCache.Add(kv.Key, blocks);
		}
	}
}

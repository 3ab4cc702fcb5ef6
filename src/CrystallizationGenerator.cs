/*
 * Builds one game layer as a grid of tile types and object types and packs it into a DataTree.
 * Generate picks trap and bot counts for the layer, grows a connected-looking field inside the
 * visible screen area, places cracks, pitfalls and cannons, then links separated islands with
 * teleports. After that it places the player, bots, spikes, blocks, coins, boosters and addon
 * items, each taking its cell from the shared _freeTiles list so no two things land on one cell.
 * Fixed layouts exist for the first layer, the princess layer and the store, and all paths end in
 * UploadLayerData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Alpha;

public class CrystallizationGenerator
{
	/// <summary>
	/// Created lazily by Instanse. The generator keeps all layer state in fields, so each Generate
	/// or GenerateStore call overwrites the previous layer.
	/// </summary>
	private static CrystallizationGenerator _instance;

	private int _tileCount;
	private int _centersCount;

	private int _cracks;
	private int _pitfalls;
	private int _cannons;
	private int _spikes;
	private int _blocks;

	private int _maxTrapCount;
	private int _trapsCount;

	private int _simpleBots;
	private int _diagonalBots;
	private int _paintBots;

	private int _playerRow;
	private int _playerCol;

	private AbstractTile.TileType[,] _tiles;
	private AbstractObject.ObjectType[,] _objects;

	private bool isStore;
	private bool isPassed;

	/// <summary>
	/// Base cells that still hold nothing. Every placement step removes the cell it uses, which is
	/// what stops objects, traps and the player from stacking on one cell.
	/// </summary>
	private List<KeyValuePair<int, int>> _freeTiles;
	/// <summary>
	/// Cells not yet turned into tiles that pass the on-screen test in InitPossibleTiles.
	/// GenerateField draws seeds from here and stops growing when it runs dry.
	/// </summary>
	private List<KeyValuePair<int, int>> _visiblePossibleTiles;

	/// <summary>
	/// Each entry holds a teleport cell as (row in x, column in y) and the index of the teleport it
	/// leads to. It stays null when the field forms a single island.
	/// </summary>
	private List<KeyValuePair<Vector2, int>> teleports;

	/// <summary>
	/// Field initializers run inside the private constructor, so GamePlay.Instance must exist
	/// before Instanse is first read. These values are read once at that moment.
	/// </summary>
	public float TileWidth = GamePlay.Instance.TileWidth;
	public float TileHeight = GamePlay.Instance.TileHeight;
	public double TileAngle = GamePlay.Instance.TileAngle;
	public int RowCount = 6;
	public int ColCount = 6;
	public Color TargetColor = new Color(0.3f, 0.9f, 1f, 1f);
	public Color BaseColor = new Color(0.3f, 0.9f, 1f, 1f);

	CrystallizationGenerator()
	{
	}

	/// <summary>
	/// Lazily creates the single generator on first access.
	/// </summary>
	public static CrystallizationGenerator Instanse
	{
		get
		{
			if (_instance == null)
				_instance = new CrystallizationGenerator();
			return _instance;
		}
	}

	/// <summary>
	/// Horizontal shift between consecutive rows of the slanted grid. System.Math.Tan takes
	/// radians, so TileAngle is treated as radians. For example, TileHeight 50 at an angle of pi/4
	/// gives a shift of 50.
	/// </summary>
	public float DeltaX
	{
		get
		{
			return (float)(TileHeight / System.Math.Tan(TileAngle));
		}
	}

	/// <summary>
	/// Resetting isStore, isPassed and teleports first matters because GenerateStore and
	/// GeneratePrincessLevel leave them set, and GenerateBoosters and UploadLayerData read them.
	/// The order of steps is load-bearing. Cracks, pitfalls and cannons must exist before
	/// CheckCoherence, because they split the walkable area into islands. The player is placed
	/// before bots so bots can keep their distance. Spikes and blocks come last so they consume the
	/// leftover trap budget.
	/// </summary>
	public DataTree Generate(int layerNumber)
	{
		ColorHelper.GetTilesColors(out TargetColor, out BaseColor);
		isStore = false;
		isPassed = false;
		teleports = null;

		if (layerNumber == 0)
		{
			return GenerateFirstLevel();
		}
		if (layerNumber == Help.PRINCESS_LEVEL)
		{
			return GeneratePrincessLevel();
		}

		InitializeLayerVariables(layerNumber);
		BalanceTraps();

		GenerateField();
		GenerateCracks(_cracks);
		GeneratePitfalls(_pitfalls);
		GenerateCannons(_cannons);
		CheckCoherence();

		GeneratePlayerPosition();

		GenerateBots();

		GenerateSpikes(_spikes);
		GenerateTraps(AbstractObject.ObjectType.ButtonTrap, _blocks);

		GenerateCoins(5);
		GenerateBoosters(1);
		GenerateAddonObjects();

		return UploadLayerData();
	}

	/// <summary>
	/// Unity's integer Random.Range excludes its upper bound. For example, Range(4, 7) yields 4 to
	/// 6, and Range(6, 7) always yields 6. Only layers from 1 upward reach this method, because
	/// Generate handles layer 0 separately.
	/// </summary>
	private void InitializeLayerVariables(int layerNumber)
	{
		_trapsCount = 0;

		if (layerNumber < 2)
		{
			RowCount = UnityEngine.Random.Range(4, 7);
			ColCount = UnityEngine.Random.Range(4, 6);
			_tileCount = UnityEngine.Random.Range(10, 16);

			_centersCount = 1;

			_cracks = 0;
			_pitfalls = UnityEngine.Random.Range(1, 3);
			_cannons = 0;
			// With 1 pitfall the range is 1 to 2 spikes. With 2 pitfalls it is Range(1, 2), which
			// is always 1.
			_spikes = UnityEngine.Random.Range(1, 4 - _pitfalls);
			_blocks = 0;

			_maxTrapCount = 3;

			_simpleBots = 0;
			_diagonalBots = 0;
			_paintBots = 0;
		}
		else if (layerNumber < 5)
		{
			RowCount = UnityEngine.Random.Range(4, 7);
			ColCount = UnityEngine.Random.Range(6, 7);
			_tileCount = UnityEngine.Random.Range(20, 31);

			_centersCount = 1;

			_cracks = UnityEngine.Random.Range(0, 3);
			_pitfalls = UnityEngine.Random.Range(1, 3 - _cracks);
			_cannons = 0;
			_spikes = UnityEngine.Random.Range(1, 6 - _pitfalls);
			_blocks = UnityEngine.Random.Range(1, 3);

			_maxTrapCount = 5;

			_simpleBots = 1;
			_diagonalBots = 0;
			_paintBots = 0;
		}
		else if (layerNumber < 8)
		{
			RowCount = UnityEngine.Random.Range(5, 8);
			ColCount = UnityEngine.Random.Range(7, 10);
			_tileCount = UnityEngine.Random.Range(25, 36);

			_centersCount = 2;

			_pitfalls = UnityEngine.Random.Range(0, 4);
			_cracks = UnityEngine.Random.Range(0, 6 - _pitfalls);
			_cannons = UnityEngine.Random.Range(0, 1);
			_spikes = UnityEngine.Random.Range(2, 6 - _pitfalls);
			_blocks = UnityEngine.Random.Range(1, 4);

			_maxTrapCount = 7;

			_simpleBots = 2;
			_diagonalBots = 0;
			_paintBots = 0;
		}
		else if (layerNumber < 12)
		{
			RowCount = UnityEngine.Random.Range(6, 8);
			ColCount = UnityEngine.Random.Range(9, 13);
			_tileCount = UnityEngine.Random.Range(35, 41);

			_centersCount = 3;

			_cracks = UnityEngine.Random.Range(0, 5);
			_pitfalls = UnityEngine.Random.Range(0, 5 - _cracks);
			_cannons = UnityEngine.Random.Range(0, 3);
			_spikes = UnityEngine.Random.Range(3, 8 - _pitfalls);
			_blocks = UnityEngine.Random.Range(2, 5);

			_maxTrapCount = 10;

			// Two bots in total. There is either one painter and one simple bot, or two simple
			// bots.
			_paintBots = UnityEngine.Random.Range(0, 2);
			_simpleBots = 2 - _paintBots;
			_diagonalBots = 0;
		}
		else
		{
			RowCount = UnityEngine.Random.Range(7, 9);
			ColCount = UnityEngine.Random.Range(10, 13);
			_tileCount = UnityEngine.Random.Range(35, 46);

			_centersCount = 4;

			_pitfalls = UnityEngine.Random.Range(0, 5);
			_cracks = UnityEngine.Random.Range(1, 7 - _pitfalls);
			_cannons = UnityEngine.Random.Range(0, 4);
			_spikes = UnityEngine.Random.Range(1, 11 - _pitfalls);
			_blocks = UnityEngine.Random.Range(2, 6);

			_maxTrapCount = 14;

			_diagonalBots = UnityEngine.Random.Range(0, 2);
			_paintBots = UnityEngine.Random.Range(0, 3);
			// Up to three bots are shared out. For example, 1 diagonal and 2 painters leave 0
			// simple bots.
			_simpleBots = 3 - (_diagonalBots + _paintBots);
		}

		// Also allocates fresh grids sized to the new RowCount and ColCount, which GenerateField
		// then replaces again.
		InitPossibleTiles();
	}

	/// <summary>
	/// Any layer with bots gets at least one block per bot. If the summed traps exceed
	/// _maxTrapCount, only spikes are cut. For example, 2 pitfalls, 0 cracks, 0 cannons, 4 spikes
	/// and 2 blocks sum to 8 against a maximum of 7, so spikes drop to 3. If spikes cannot absorb
	/// the whole excess they become 0 and the other counts stay as they are.
	/// </summary>
	protected void BalanceTraps()
	{
		int botsCount = _diagonalBots + _paintBots + _simpleBots;

		if (botsCount > 0 && _blocks == 0)
			_blocks = botsCount;

		int count = _pitfalls + _cracks + _cannons + _spikes + _blocks;
		int excessTraps = count - _maxTrapCount;

		if (excessTraps > 0)
		{
			int diff = _spikes - excessTraps;
			if (diff >= 0)
				_spikes -= excessTraps;
			else
			{
				_spikes = 0;
				excessTraps += diff;
			}
		}
	}

	private void InitPossibleTiles()
	{
		_freeTiles = new List<KeyValuePair<int, int>>();
		_visiblePossibleTiles = new List<KeyValuePair<int, int>>();

		Rect cameraRect = SceneController.Instance.tk2dCamera.ScreenExtents;
		float cameraRight = Help.ScreenSize.x;
		// Left edge that centres the field horizontally. Width is ColCount tiles plus half the
		// rows (integer division) times the row shift.
		float x = Help.ScreenCenter.x - ((GamePlay.Instance.TileWidth * ColCount + (RowCount / 2) * GamePlay.Instance.DeltaX) / 2.0f);
		float y = 400f;

		float _x = x;
		float _y = y;
		float deltaX = DeltaX;

		_tiles = new AbstractTile.TileType[RowCount, ColCount];
		_objects = new AbstractObject.ObjectType[RowCount, ColCount];

		// Для каждого тайла определяем находится ли он в пределах видимой области экрана и если да, то добавляем его в список потенциальных возможностей.
		for (int i = 0; i < RowCount; i++)
		{
			for (int j = 0; j < ColCount; j++)
			{
				// A cell qualifies when its left edge is not left of the camera and its right
				// edge, with two row shifts of margin, stays within the screen width.
				if (!(_x < cameraRect.min.x) && !(_x + TileWidth + 2 * DeltaX > cameraRight))
					_visiblePossibleTiles.Add(new KeyValuePair<int, int>(i, j));

				_x += TileWidth;
			}
			// Each new row starts one row shift further right, which forms the slanted grid.
			_x = x + deltaX * (i + 1);
			_y += TileHeight;
		}
	}

	/// <summary>
	/// Seeds up to _centersCount random visible cells, then grows tiles outward breadth-first. When
	/// the queue empties before _tileCount is reached, a new random visible cell becomes an extra
	/// seed and is expanded directly, which can create separate islands that CheckCoherence later
	/// links. Growth also stops when no visible empty cells remain. Because runs are added whole,
	/// the final count can exceed _tileCount by up to two.
	/// </summary>
	private void GenerateField()
	{
		// Инициализируем двухмерный массив тайлов нового слоя.
		_tiles = new AbstractTile.TileType[RowCount, ColCount];
		_objects = new AbstractObject.ObjectType[RowCount, ColCount];

		// В данную очередь будут заноситься тайлы, из которых будет заполняться сгенерированное поле.
		Queue<KeyValuePair<int, int>> queue = new Queue<KeyValuePair<int, int>>();

		// Счетчик созданных тайлов.
		int count = 0;

		KeyValuePair<int, int> tile;

		// Отмечаем на потенциальном поле стартовую позицию для каждого центра будующего поля.
		while (queue.Count < _centersCount && _visiblePossibleTiles.Count > 0)
		{
			tile = _visiblePossibleTiles[UnityEngine.Random.Range(0, _visiblePossibleTiles.Count)];
			_visiblePossibleTiles.Remove(tile);
			_freeTiles.Add(tile);
			_tiles[tile.Key, tile.Value] = AbstractTile.TileType.Base; // Помечаем в виртуальном поле стартовую позицию.
			count++;
			queue.Enqueue(tile); // Добавляем данную позицию в очередь на расстраивание тайлов вокруг неё.
		}

		while (count < _tileCount && _visiblePossibleTiles.Count > 0)
		{
			if (queue.Count > 0)
			{
				tile = queue.Dequeue();
				ProcessTile(tile.Key, tile.Value, queue, ref count);
			}
			else
			{
				tile = _visiblePossibleTiles[UnityEngine.Random.Range(0, _visiblePossibleTiles.Count)];
				_visiblePossibleTiles.Remove(tile);
				_freeTiles.Add(tile);
				_tiles[tile.Key, tile.Value] = AbstractTile.TileType.Base;
				count++;
				ProcessTile(tile.Key, tile.Value, queue, ref count);
			}
		}
	}

	/// <summary>
	/// The neighbour at row - 1 is recorded as Down and row + 1 as Up, matching how CreateTiles
	/// moves for those directions. At most two random directions are tried, each with a run of 2 or
	/// 3 tiles (Range(2, 4)). Each run that creates at least one tile enqueues its end cell for
	/// later growth and adds its actual length to count.
	/// </summary>
	private void ProcessTile(int row, int col, Queue<KeyValuePair<int, int>> queue, ref int count)
	{
		List<Direction> _directions = new List<Direction>();
		// Проверяем существование тайла выше искомого.
		if (IsVisible(row - 1, col) && _tiles[row - 1, col] == AbstractTile.TileType.Empty)
			_directions.Add(Direction.Down);
		// Проверяем существование тайла ниже искомого.
		if (IsVisible(row + 1, col) && _tiles[row + 1, col] == AbstractTile.TileType.Empty)
			_directions.Add(Direction.Up);
		// Проверяем существование тайла слева от искомого.
		if (IsVisible(row, col - 1) && _tiles[row, col - 1] == AbstractTile.TileType.Empty)
			_directions.Add(Direction.Left);
		// Проверяем существование тайла справа от искомого.
		if (IsVisible(row, col + 1) && _tiles[row, col + 1] == AbstractTile.TileType.Empty)
			_directions.Add(Direction.Right);

		int index;
		int tileCount = 0;

		Direction direction;
		// Продолжаем проверку до тех пор, пока возможно построение в какое-либо направление или количество
		// созданных тайлов не достигло искомого.
		while (_directions.Count > 0 && tileCount < 2 && count < _tileCount)
		{
			index = UnityEngine.Random.Range(0, _directions.Count);
			direction = _directions[index];
			_directions.Remove(direction);
			index = UnityEngine.Random.Range(2, 4);

			// Создаем тайлы в выбранном направлении.
			var tile = CreateTiles(row, col, ref index, direction);

			// Если был создан хоть один тайл, то записываем его как позиция для будующего построения.
			if (tile.Key != row || tile.Value != col)
			{
				queue.Enqueue(tile);
				count += index;
				tileCount++;
			}
		}
	}

	/// <summary>
	/// Walks from the start cell in one direction, marking up to count empty visible cells as Base.
	/// On return, count holds how many were created. The result is the last created cell, or the
	/// start cell itself when the first step is blocked, which ProcessTile uses to detect that
	/// nothing was built. For example, starting at (2,2) going Right with count 3, where (2,5) is
	/// off-screen, marks (2,3) and (2,4), sets count to 2 and returns (2,4).
	/// </summary>
	private KeyValuePair<int, int> CreateTiles(int startRow, int startCol, ref int count, Direction direction)
	{
		int counter = 0;

		int row = startRow;
		int col = startCol;

		// Lags one step behind row and col, so on a blocked step it names the last successfully
		// created cell.
		KeyValuePair<int, int> position = new KeyValuePair<int, int>(row, col);

		while (counter < count)
		{
			// Запоминаем последний созданный тайл.

			position = new KeyValuePair<int, int>(row, col);

			switch (direction)
			{
				case Direction.Left:
					{
						col--;
						break;
					}
				case Direction.Up:
					{
						row++;
						break;
					}
				case Direction.Right:
					{
						col++;
						break;
					}
				case Direction.Down:
					{
						row--;
						break;
					}
			}

			// В случае нахождения в пределах видимости и отсутствии помеченного тайла в
			// виртуальном поле, создаем соответствующий тайл в виртуальном поле.
			if (IsVisible(row, col) && _tiles[row, col] == AbstractTile.TileType.Empty)
			{
				_visiblePossibleTiles.Remove(new KeyValuePair<int, int>(row, col));
				_freeTiles.Add(new KeyValuePair<int, int>(row, col));
				_tiles[row, col] = AbstractTile.TileType.Base;
				counter++;
			}
			else
			{
				// В случае, когда нарушены ограничения, записываем полученный тайл, как пределеный для построения.
				count = counter;
				return position;
			}
		}
		count = counter;
		return new KeyValuePair<int, int>(row, col);
	}

	/// <summary>
	/// Combines the array bounds check with the screen test, so callers rely on it before indexing
	/// _tiles. The right-edge margin here is one row shift beyond the tile, while InitPossibleTiles
	/// uses two.
	/// </summary>
	private bool IsVisible(int row, int col)
	{
		// Получаем размер видимой области экрана.

		Rect cameraRect = SceneController.Instance.tk2dCamera.ScreenExtents;
		float cameraRight = Help.ScreenSize.x;

		float x = Help.ScreenCenter.x - ((GamePlay.Instance.TileWidth * ColCount + (RowCount / 2) * GamePlay.Instance.DeltaX) / 2.0f);

		float targetLeft = x + (col * TileWidth) + (DeltaX * row);
		float targetRight = x + (col * TileWidth) + (DeltaX * row) + TileWidth + DeltaX;

		if (row < 0
			|| row >= RowCount
			|| col < 0
			|| col >= ColCount
			|| targetLeft < cameraRect.min.x
			|| targetRight > cameraRight)
		{
			return false; // В случае выхода за пределы поля, видимости или виртуального массива, возвращаем ложное значение.
		}

		return true;
	}

	/// <summary>
	/// Flood-fills the walkable islands. Traversal follows Base cells without a crack, so crack
	/// objects, pitfalls and cannons act as walls. Seeds come from _freeTiles, and the do-while
	/// loop restarts from any free cell not yet in an island until all are covered.
	/// </summary>
	private void CheckCoherence()
	{
		List<List<KeyValuePair<int, int>>> coherenceLists = new List<List<KeyValuePair<int, int>>>();

		Queue<KeyValuePair<int, int>> queue = new Queue<KeyValuePair<int, int>>();
		List<KeyValuePair<int, int>> tiles = _freeTiles;

		int counter = 0;

		do
		{
			if (tiles.Count > 0)
			{
				queue.Enqueue(tiles[0]);
				coherenceLists.Add(new List<KeyValuePair<int, int>>());
				counter++;
			}

			while (queue.Count > 0)
				AddRelatedTiles(coherenceLists[counter - 1], queue, queue.Dequeue());

			// Recomputes the cells not yet assigned to an island. The loop ends when this list is
			// empty.
			tiles = new List<KeyValuePair<int, int>>();

			List<KeyValuePair<int, int>> _list = new List<KeyValuePair<int, int>>();

			foreach (var _l in coherenceLists)
				_list.AddRange(_l);

			foreach (var t in _freeTiles)
			{
				if (!_list.Contains(t))
					tiles.Add(t);
			}
		}
		while (tiles.Count != 0);


		// Если в связном списке всего один тайл, то необходимо его убить.
		for (int i = 0; i < coherenceLists.Count; i++)
		{
			// Index 0 always exists, because AddRelatedTiles puts the seed in its own island.
			// Single-cell islands are erased from both the grid and _freeTiles.
			if (coherenceLists[i].Count < 2)
			{
				int row = coherenceLists[i][0].Key;
				int col = coherenceLists[i][0].Value;
				_tiles[row, col] = AbstractTile.TileType.Empty;
				_freeTiles.Remove(coherenceLists[i][0]);
				coherenceLists.RemoveAt(i);
				i--;
			}
		}

		// Places one teleport on a random cell of each island and chains them in a ring. For
		// example, with 3 islands the targets are 0 to 1, 1 to 2 and 2 to 0.
		if (coherenceLists.Count > 1)
		{
			teleports = new List<KeyValuePair<Vector2, int>>();
			int counted = 0;
			// Расстановка телепортов.
			foreach (var list in coherenceLists)
			{
				KeyValuePair<int, int> tile = list[UnityEngine.Random.Range(0, list.Count)];
				_freeTiles.Remove(tile);
				_objects[tile.Key, tile.Value] = AbstractObject.ObjectType.Teleport;
				teleports.Add(new KeyValuePair<Vector2, int>(new Vector2(tile.Key, tile.Value), (counted + 1) % coherenceLists.Count));
				counted++;
			}
		}

		// Избавляемся от тайлов с трещинами, рядом с которыми нет тайлов.
		for (int i = 0; i < RowCount; i++)
		{
			for (int j = 0; j < ColCount; j++)
			{
				// A crack is kept if any orthogonal neighbour has a Base tile, whatever object
				// that neighbour holds. An isolated crack has its tile removed entirely.
				if (_objects[i, j] == AbstractObject.ObjectType.Crack)
				{
					if ((i > 0 && _tiles[i - 1, j] == AbstractTile.TileType.Base)
						|| (i < RowCount - 1 && _tiles[i + 1, j] == AbstractTile.TileType.Base)
						|| (j > 0 && _tiles[i, j - 1] == AbstractTile.TileType.Base)
						|| (j < ColCount - 1 && _tiles[i, j + 1] == AbstractTile.TileType.Base))
						continue;

					_objects[i, j] = AbstractObject.ObjectType.None;
					_tiles[i, j] = AbstractTile.TileType.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Adds the dequeued cell to its island and hands each qualifying orthogonal neighbour to
	/// AddTile. The row and column guards keep the indexing in bounds.
	/// </summary>
	private void AddRelatedTiles(List<KeyValuePair<int, int>> coherenceLists, Queue<KeyValuePair<int, int>> queue, KeyValuePair<int, int> tile)
	{
		if (!coherenceLists.Contains(tile))
			coherenceLists.Add(tile);

		int row = tile.Key;
		int col = tile.Value;

		if (row > 0 && _tiles[row - 1, col] == AbstractTile.TileType.Base && _objects[row - 1, col] != AbstractObject.ObjectType.Crack)
			AddTile(coherenceLists, queue, new KeyValuePair<int, int>(row - 1, col));
		if (row < RowCount - 1 && _tiles[row + 1, col] == AbstractTile.TileType.Base && _objects[row + 1, col] != AbstractObject.ObjectType.Crack)
			AddTile(coherenceLists, queue, new KeyValuePair<int, int>(row + 1, col));
		if (col > 0 && _tiles[row, col - 1] == AbstractTile.TileType.Base && _objects[row, col - 1] != AbstractObject.ObjectType.Crack)
			AddTile(coherenceLists, queue, new KeyValuePair<int, int>(row, col - 1));
		if (col < ColCount - 1 && _tiles[row, col + 1] == AbstractTile.TileType.Base && _objects[row, col + 1] != AbstractObject.ObjectType.Crack)
			AddTile(coherenceLists, queue, new KeyValuePair<int, int>(row, col + 1));
	}

	/// <summary>
	/// Enqueues a cell only if it is neither in the island nor already waiting, so each cell is
	/// expanded once.
	/// </summary>
	private void AddTile(List<KeyValuePair<int, int>> coherenceLists, Queue<KeyValuePair<int, int>> queue, KeyValuePair<int, int> _newTile)
	{
		if (!coherenceLists.Contains(_newTile) && !queue.Contains(_newTile))
			queue.Enqueue(_newTile);

		if (!coherenceLists.Contains(_newTile))
			coherenceLists.Add(_newTile);
	}

	/// <summary>
	/// Places spikes on random free cells, rejecting any cell whose orthogonal neighbour already
	/// has spikes. Ten rejections in a row end the attempt early. Each placed spike counts against
	/// the trap budget.
	/// </summary>
	private void GenerateSpikes(int requiredCount)
	{
		int count = 0;
		int counter = 0;

		int trapsLeft = _maxTrapCount - _trapsCount;
		if (trapsLeft <= 0)
			return;

		// On small layers (maximum below 6), spikes fill the whole remaining budget minus the
		// blocks. For example, with a maximum of 5, 1 trap used, 1 spike and 2 blocks, 4 exceeds
		// 3, so 2 spikes are requested.
		if (_maxTrapCount < 6 && trapsLeft > (_spikes + _blocks))
			requiredCount = trapsLeft - _blocks;

		// Because requiredCount is never negative here, a count of 0 skips the loop.
		while (count != requiredCount && _freeTiles.Count > 0 && counter < 10)
		{
			var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
			int row = pos.Key;
			int col = pos.Value;

			if (row > 0 && _objects[row - 1, col] == AbstractObject.ObjectType.Spikes)
				counter++;
			else if (row < RowCount - 1 && _objects[row + 1, col] == AbstractObject.ObjectType.Spikes)
				counter++;
			else if (col > 0 && _objects[row, col - 1] == AbstractObject.ObjectType.Spikes)
				counter++;
			else if (col < ColCount - 1 && _objects[row, col + 1] == AbstractObject.ObjectType.Spikes)
				counter++;
			else
			{
				_objects[pos.Key, pos.Value] = AbstractObject.ObjectType.Spikes;
				_trapsCount++;
				_freeTiles.Remove(pos);
				count++;
				counter = 0;
			}
		}
	}

	/// <summary>
	/// Lists every free cell that sits against the grid edge or an empty cell and has at least
	/// three clear Base, non-crack cells in the opposite direction, as a cannon of that firing
	/// direction. Up means increasing row, as in CreateTiles. One cell can yield several
	/// candidates.
	/// </summary>
	private void GenerateCannons(int requiredCount)
	{
		int row;
		int col;
		int _r;
		// Минимальная длинна пути полета ядра.
		var _cannonsLength = 3;
		// Each candidate pairs a cell with the cannon tile type it would become.
		var candidates = new List<KeyValuePair<KeyValuePair<int, int>, AbstractTile.TileType>>();
		foreach (var tile in _freeTiles)
		{
			row = tile.Key;
			col = tile.Value;

			// Если над тайлом пусто, то проверяем есть ли достаточно тайлов для полета ядра вверх.
			if (row - 1 < 0 || _tiles[row - 1, col] == AbstractTile.TileType.Empty)
			{
				_r = 0;
				var i = row + 1;
				while (_r < _cannonsLength)
				{
					if (i >= RowCount || _tiles[i, col] != AbstractTile.TileType.Base || _objects[i, col] == AbstractObject.ObjectType.Crack)
						break;
					_r++;
					i++;
				}
				if (_r >= _cannonsLength)
				{
					candidates.Add(new KeyValuePair<KeyValuePair<int, int>, AbstractTile.TileType>(tile, AbstractTile.TileType.CannonUp));
				}
			}
			// Если под тайлом пусто, то проверяем есть ли достаточно тайлов для полета ядра вниз.
			if (row + 1 >= RowCount || _tiles[row + 1, col] == AbstractTile.TileType.Empty)
			{
				_r = 0;
				var i = row - 1;
				while (_r < _cannonsLength)
				{
					if (i < 0 || _tiles[i, col] != AbstractTile.TileType.Base || _objects[i, col] == AbstractObject.ObjectType.Crack)
						break;
					_r++;
					i--;
				}
				if (_r >= _cannonsLength)
				{
					candidates.Add(new KeyValuePair<KeyValuePair<int, int>, AbstractTile.TileType>(tile, AbstractTile.TileType.CannonDown));
				}
			}
			// Если справа от тайла пусто, то проверяем есть ли достаточно тайлов для полета ядра вправо.
			if (col - 1 < 0 || _tiles[row, col - 1] == AbstractTile.TileType.Empty)
			{
				_r = 0;
				var i = col + 1;
				while (_r < _cannonsLength)
				{
					if (i >= ColCount || _tiles[row, i] != AbstractTile.TileType.Base || _objects[row, i] == AbstractObject.ObjectType.Crack)
						break;
					_r++;
					i++;
				}
				if (_r >= _cannonsLength)
				{
					candidates.Add(new KeyValuePair<KeyValuePair<int, int>, AbstractTile.TileType>(tile, AbstractTile.TileType.CannonRight));
				}
			}
			// Если слева от тайла пусто, то проверяем есть ли достаточно тайлов для полета ядра влево.
			if (col + 1 >= ColCount || _tiles[row, col + 1] == AbstractTile.TileType.Empty)
			{
				_r = 0;
				var i = col - 1;
				while (_r < _cannonsLength)
				{
					if (i < 0 || _tiles[row, i] != AbstractTile.TileType.Base || _objects[row, i] == AbstractObject.ObjectType.Crack)
						break;
					_r++;
					i--;
				}
				if (_r >= _cannonsLength)
				{
					candidates.Add(new KeyValuePair<KeyValuePair<int, int>, AbstractTile.TileType>(tile, AbstractTile.TileType.CannonLeft));
				}
			}
		}

		// After a cannon is placed, every candidate in its row or column is dropped, including
		// other directions of the same cell. So no two cannons share a line, and no remaining
		// candidate's flight path crosses a placed cannon.
		int counter = 0;
		while (candidates.Count > 0 && counter < requiredCount)
		{
			var tile = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			_tiles[tile.Key.Key, tile.Key.Value] = tile.Value;
			candidates.Remove(tile);


			for (var i = 0; i < candidates.Count; i++)
			{
				row = candidates[i].Key.Key;
				col = candidates[i].Key.Value;
				if (row == tile.Key.Key || col == tile.Key.Value)
				{
					candidates.RemoveAt(i);
					i--;
				}
			}

			_freeTiles.Remove(tile.Key);
			counter++;
			_trapsCount++;
		}
	}

	/// <summary>
	/// Marks a crack only where at least 5 of the 8 surrounding cells are Base tiles without a
	/// crack. For example, a cell on the grid edge has at most 5 such neighbours and needs all of
	/// them. Forty failed picks in a row stop the loop. The tile stays Base and gets a Crack
	/// object.
	/// </summary>
	private void GenerateCracks(int requiredCount)
	{
		int row, col;
		int count = 0;
		int counter = 0;
		while (count != requiredCount && _freeTiles.Count > 0 && counter < 40)
		{
			var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
			row = pos.Key;
			col = pos.Value;

			var factor = 0;
			// Проверка тайлов вокруг места генерации,высчитывание фактора для генерации.
			for (var i = row - 1; i <= row + 1; i++)
			{
				for (var j = col - 1; j <= col + 1; j++)
				{
					if (i == row && j == col)
						continue;

					if (i >= 0 && i < RowCount && j >= 0 && j < ColCount && _tiles[i, j] == AbstractTile.TileType.Base && _objects[i, j] != AbstractObject.ObjectType.Crack)
						factor += 1;
				}
			}
			// Если фактор достаточно велик, то свершилось.
			if (factor >= 5)
			{
				_objects[row, col] = AbstractObject.ObjectType.Crack;
				_freeTiles.Remove(pos);
				count++;
				counter = 0;
				_trapsCount++;
			}
			else
				counter++;
		}
	}

	/// <summary>
	/// Uses the same neighbour test as GenerateCracks, but turns the tile itself into a Pitfall. A
	/// Pitfall is no longer Base, so it lowers the score of nearby candidates.
	/// </summary>
	private void GeneratePitfalls(int requiredCount)
	{
		int row, col;
		int count = 0;
		int counter = 0;
		while (count != requiredCount && _freeTiles.Count > 0 && counter < 40)
		{
			var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
			row = pos.Key;
			col = pos.Value;

			var factor = 0;
			// Проверка тайлов вокруг места генерации, высчитывание фактора для генерации.
			for (var i = row - 1; i <= row + 1; i++)
			{
				for (var j = col - 1; j <= col + 1; j++)
				{
					if (i == row && j == col)
						continue;

					if (i >= 0 && i < RowCount && j >= 0 && j < ColCount && _tiles[i, j] == AbstractTile.TileType.Base && _objects[i, j] != AbstractObject.ObjectType.Crack)
						factor += 1;
				}
			}
			// Если фактор достаточно велик, то свершилось.
			if (factor >= 5)
			{
				_tiles[row, col] = AbstractTile.TileType.Pitfall;
				_freeTiles.Remove(pos);
				count++;
				counter = 0;
				_trapsCount++;
			}
			else
				counter++;
		}
	}

	/// <summary>
	/// Places objects on random free cells with no adjacency rule. On small layers with blocks, it
	/// fills the whole remaining trap budget. These placements do not add to _trapsCount.
	/// </summary>
	private void GenerateTraps(AbstractObject.ObjectType type, int requiredCount)
	{
		int count = 0;
		int trapsLeft = _maxTrapCount - _trapsCount;
		if (trapsLeft <= 0)
			return;

		if (_maxTrapCount < 6 && trapsLeft > _blocks && _blocks != 0)
			requiredCount = trapsLeft;

		while (count != requiredCount && _freeTiles.Count > 0)
		{
			var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
			_objects[pos.Key, pos.Value] = type;
			_freeTiles.Remove(pos);
			count++;
		}
	}

	/// <summary>
	/// Player position must already be set, because the distance test reads _playerRow and
	/// _playerCol.
	/// </summary>
	private void GenerateBots()
	{
		GenerateBots(AbstractObject.ObjectType.Bot, _simpleBots);
		GenerateBots(AbstractObject.ObjectType.PainterBot, _paintBots);
		GenerateBots(AbstractObject.ObjectType.DiagonalBot, _diagonalBots);
	}

	private void GenerateBots(AbstractObject.ObjectType type, int requiredCount)
	{
		int count = 0;
		int counter = 0;
		while (count < requiredCount && _freeTiles.Count > 0)
		{
			var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
			// A cell must differ from the player by more than one in both row and column. For
			// example, with the player at (2,3), cell (5,3) is rejected. After more than 40
			// rejections in a row, the next pick is accepted anyway.
			if ((Mathf.Abs(_playerRow - pos.Key) > 1 && Mathf.Abs(_playerCol - pos.Value) > 1) || counter > 40)
			{
				_objects[pos.Key, pos.Value] = type;
				_freeTiles.Remove(pos);
				count++;
				counter = 0;
			}
			else
				counter++;
		}
	}

	/// <summary>
	/// Places up to the given number of coins, fewer if free cells run out.
	/// </summary>
	private void GenerateCoins(int _requiredCount)
	{
		for (int i = 0; i < _requiredCount && _freeTiles.Count > 0; ++i)
		{
			var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
			_objects[pos.Key, pos.Value] = AbstractObject.ObjectType.Coin;
			_freeTiles.Remove(pos);
		}
	}

	private void GenerateBoosters(int _requiredCount)
	{
		// The store always gets boosters. Ordinary layers get one with about a 20% chance, since
		// Random.value must reach 0.8.
		if (isStore || UnityEngine.Random.value >= 0.8)
		{
			for (int i = 0; i < _requiredCount && _freeTiles.Count > 0; ++i)
			{
				var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
				_objects[pos.Key, pos.Value] = Help.Boosters[UnityEngine.Random.Range(0, Help.Boosters.Length)];
				_freeTiles.Remove(pos);
			}
		}
	}

	/// <summary>
	/// Addon items appear only while an addon is active, one or two per layer.
	/// </summary>
	private void GenerateAddonObjects()
	{
		var addon = SceneController.Instance.ActiveAddon;
		if (addon == null)
			return;

		int count = UnityEngine.Random.Range(1, 3);

		for (int i = 0; i < count && _freeTiles.Count > 0; ++i)
		{
			var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
			_objects[pos.Key, pos.Value] = AbstractObject.ObjectType.AddonCollectableObject;
			_freeTiles.Remove(pos);
		}
	}

	private void GeneratePlayerPosition()
	{
		// Requires a non-empty _freeTiles, because Range(0, 0) returns 0 and indexing an empty
		// list throws.
		var pos = _freeTiles[UnityEngine.Random.Range(0, _freeTiles.Count)];
		_playerRow = pos.Key;
		_playerCol = pos.Value;
		_freeTiles.Remove(pos);
	}

	/// <summary>
	/// Serialises the current grids and state. Colours are written with the invariant culture, so
	/// decimals always use a point, for example "0.3 0.9 1 1". Each cell stores its tile and object
	/// enum values as integers under Cells, then row index, then column index.
	/// </summary>
	private DataTree UploadLayerData()
	{
		DataTree d = new DataTree();
		d.SetInt32("RowCount", RowCount, true);
		d.SetInt32("ColCount", ColCount, true);
		d.SetString("TargetColor", string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", TargetColor.r, TargetColor.g, TargetColor.b, TargetColor.a), true);
		d.SetString("BaseColor", string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", BaseColor.r, BaseColor.g, BaseColor.b, BaseColor.a), true);
		d.SetBoolean("Passed", isPassed, true);
		d.SetBoolean("IsStore", isStore, true);

		d.SetInt32("Player.Row", _playerRow, true);
		d.SetInt32("Player.Col", _playerCol, true);

		DataTree cells = new DataTree();
		d.SetNode("Cells", cells, true);

		for (int i = 0; i < RowCount; ++i)
		{
			DataTree rows = new DataTree();
			cells.SetNode(i.ToString(), rows, true);

			for (int j = 0; j < ColCount; ++j)
			{
				DataTree cols = new DataTree();
				rows.SetNode(j.ToString(), cols, true);

				cols.SetInt32("Tile", (int)_tiles[i, j], true);
				cols.SetInt32("Object.0", (int)_objects[i, j], true);
			}
		}
		// Обработка телепортов.
		if (teleports != null)
		{
			DataTree telep = new DataTree();
			for (int i = 0; i < teleports.Count; i++)
			{
				// The teleport's row was stored in the Vector2 x component and its column in y.
				telep.SetInt32(i + ".Row", (int)teleports[i].Key.x, true);
				telep.SetInt32(i + ".Col", (int)teleports[i].Key.y, true);
				telep.SetInt32(i + ".Target", teleports[i].Value, true);
			}
			d.SetNode("Teleports", telep, true);
		}

		return d;
	}

	/// <summary>
	/// Builds the fixed 3x5 store. Columns 0 to 2 are floor, with a door at (2,2), a heart at (2,0)
	/// and a portal strip at (0,3) to (0,4). Only (0,0) and (1,0) are free, so the two boosters
	/// fill both. Resurrection starts the player on the strip beside a used portal instead of in
	/// the middle. isStore stays true until the next Generate call.
	/// </summary>
	public DataTree GenerateStore(bool IsResurrection = false)
	{
		isStore = true;
		teleports = null;
		RowCount = 3;
		ColCount = 5;

		TargetColor = Palette.DarkViolet;
		BaseColor = Palette.DarkViolet;

		_tiles = new AbstractTile.TileType[RowCount, ColCount];
		_objects = new AbstractObject.ObjectType[RowCount, ColCount];
		_freeTiles = new List<KeyValuePair<int, int>>();
		for (var i = 0; i < RowCount; i++)
			for (var j = 0; j < 3; j++)
				_tiles[i, j] = AbstractTile.TileType.Base;
		_tiles[2, 2] = AbstractTile.TileType.Door;
		_tiles[0, 3] = AbstractTile.TileType.Base;
		_tiles[0, 4] = AbstractTile.TileType.Base;
		_objects[2, 0] = AbstractObject.ObjectType.Heart;
		_freeTiles.Add(new KeyValuePair<int, int>(0, 0));
		_freeTiles.Add(new KeyValuePair<int, int>(1, 0));
		GenerateBoosters(2);
		if (!IsResurrection)
		{
			_objects[0, 4] = AbstractObject.ObjectType.Portal;
			_playerRow = 1;
			_playerCol = 2;
		}
		else
		{
			_objects[0, 4] = AbstractObject.ObjectType.PortalUsed;
			_playerRow = 0;
			_playerCol = 3;
		}
		return UploadLayerData();
	}

	/// <summary>
	/// Fixed 5x3 tutorial layout with the player at (0,0). Row 0 cells are left out of _freeTiles,
	/// which leaves seven free cells, (1,0), (2,0), (2,1), (3,1), (3,2), (4,1) and (4,2), for the
	/// five coins.
	/// </summary>
	protected DataTree GenerateFirstLevel()
	{
		_playerRow = 0;
		_playerCol = 0;
		RowCount = 5;
		ColCount = 3;
		_tiles = new AbstractTile.TileType[RowCount, ColCount];
		_objects = new AbstractObject.ObjectType[RowCount, ColCount];
		_freeTiles = new List<KeyValuePair<int, int>>();
		for (var row = 0; row < RowCount; row++)
		{
			for (var col = 0; col < ColCount; col++)
			{
				if ((row == 3 && col == 0)
					|| (row == 2 && col == 2))
				{
					_tiles[row, col] = AbstractTile.TileType.Pitfall;
				}
				else if ((row == 4 && col == 0)
					|| ((row == 0 || row == 1) && (col == 1 || col == 2)))
				{
					_tiles[row, col] = AbstractTile.TileType.Empty;
				}
				else
				{
					_tiles[row, col] = AbstractTile.TileType.Base;
					if (row == 0)
						continue;
					_freeTiles.Add(new KeyValuePair<int, int>(row, col));
				}
			}
		}
		GenerateCoins(5);
		return UploadLayerData();
	}

	/// <summary>
	/// Fixed 6x7 layer of Target tiles that narrows as rows increase. Rows 0 and 1 span columns 2
	/// to 6, rows 2 and 3 span columns 1 to 5, and rows 4 and 5 span columns 0 to 4. This keeps the
	/// player at (0,3) and the princess at (5,3) both on tiles.
	/// </summary>
	protected DataTree GeneratePrincessLevel()
	{
		RowCount = 6;
		ColCount = 7;
		_playerRow = 0;
		_playerCol = 3;
		TargetColor = Palette.DarkViolet;
		BaseColor = Palette.DarkViolet;
		_tiles = new AbstractTile.TileType[RowCount, ColCount];
		_objects = new AbstractObject.ObjectType[RowCount, ColCount];
		int left = 2;
		int right = 0;
		// Полупирамида, ориентированная вершиной в сторону игрока
		for (int i = 0; i < RowCount; i++)
		{
			for (int j = 0; j < ColCount; j++)
			{
				if (j >= left && j < ColCount - right)
					_tiles[i, j] = AbstractTile.TileType.Target;
			}
			if (i % 2 == 1)
			{
				left -= 1;
				right += 1;
			}
		}

		_objects[5, 3] = AbstractObject.ObjectType.Princess;

		// Marked as already passed in the uploaded data.
		isPassed = true;

		return UploadLayerData();
	}
}
